/*
 * Each frame copies the main camera's rotation and then turns 270 degrees about its own up;
 * skipped when no main camera exists.
 */
using UnityEngine;

public class LookAtCameraYOnly: MonoBehaviour
{
	private void Start()
	{
		
	}

	private void Update()
	{
		if (!Camera.main)
		{
			return;
		}

		Vector3 forwardDirection = Camera.main.transform.forward;
		Vector3 upDirection = Camera.main.transform.up;

		transform.rotation = Quaternion.LookRotation(forwardDirection, upDirection);
		transform.Rotate(0, 270, 0);
	}
}
