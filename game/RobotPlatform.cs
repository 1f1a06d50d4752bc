/*
 * Robot platform block whose Spawn and UnSpawn play the animations of those names on its required
 * AnimationHelper, cached in Awake.
 */
using UnityEngine;

[RequireComponent(typeof(AnimationHelper))]
public class RobotPlatform: BlockObject
{
	
	private AnimationHelper animationHelper;

	private void Awake()
	{
		animationHelper = GetComponent<AnimationHelper>();
	}

	public override void Spawn()
	{
		base.Spawn();
		animationHelper.PlayAnimationByName("Spawn");
	}

	public override void UnSpawn()
	{
		base.UnSpawn();
		animationHelper.PlayAnimationByName("UnSpawn");
	}

}
