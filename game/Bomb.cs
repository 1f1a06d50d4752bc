/*
 * Logs a message when a trigger collider tagged Player or Bot enters this block object; other tags
 * are ignored.
 */
using UnityEngine;

public class Bomb : BlockObject
{
	public void OnTriggerEnter(Collider other)
	{
		switch (other.tag)
		{
			case "Player":
				CollidedWithPlayer();
				break;
			case "Bot":
				CollidedWithBot();
				break;
		}
	}

	private void CollidedWithPlayer()
	{
		Debug.Log("Collided With Player");
	}

	private void CollidedWithBot()
	{
		Debug.Log("Collided With Bot");
	}
}
