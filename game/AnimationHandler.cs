using UnityEngine;

public class AnimationHandler: MonoBehaviour
{
	public void UnSpawnAnimationFinished()
	{
		// destroy the parent game object of this script
		Destroy(transform.parent.gameObject);
	}
}
