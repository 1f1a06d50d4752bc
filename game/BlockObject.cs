/*
 * Base for block objects; Spawn and UnSpawn do nothing unless a subclass overrides them.
 */
using UnityEngine;

public class BlockObject: MonoBehaviour
{
	public virtual void Spawn()
	{
	}

	public virtual void UnSpawn()
	{
	}
}
