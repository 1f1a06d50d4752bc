using UnityEngine;

/// <summary>
/// The animation names used below must exist on the AnimationHelper.
/// </summary>
[RequireComponent(typeof(AnimationHelper))]
public class RobotPlatform: BlockObject
{
	
	private AnimationHelper animation;

	private void Awake()
	{
		animation = GetComponent<AnimationHelper>();
	}

	public override void Spawn()
	{
		base.Spawn();
		animation.PlayAnimationByName("Spawn");
	}

	public override void UnSpawn()
	{
		base.UnSpawn();
		animation.PlayAnimationByName("UnSpawn");
	}

}
