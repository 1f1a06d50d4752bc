/*
 * Pickup that hands code blocks or function uses to the player cube. In game, Start loads the code
 * block list for its collectible type; when picked up while the hologram is visible, it plays a
 * sound and gives numberOfBlocks function uses for the Function type, or numberOfBlocks of each
 * listed block otherwise. It then hides the hologram, shows particles and refreshes the HUD's
 * remaining count.
 */
using System.Collections.Generic;
using UnityEngine;
using CodeBlocks;

namespace Cube
{
	[RequireComponent(typeof(Collider))]
	public class Collectable : MonoBehaviour
	{
		public List<CodeBlock> codeBlockList;
		public CollectibleTypes CollectibleType;
		public int numberOfBlocks = 1;

		public GameObject hologram;
		public GameObject particleObj;

		private void Start()
		{
			// IsInGame is false while editing, so in the editor the block list stays as it was
			// serialized.
			if (GameController.IsInGame())
			{
				SetCollectible(CollectibleType);
			}
		}

		// set the block to a new collectible
		public void SetCollectible(CollectibleTypes collectibleType)
		{
			codeBlockList = CodeBlock.GetCodeBlocksByCollectibleType(collectibleType);
		}

		// give player the block(s)
		// assumes that the player is picking it up!
		public void PlayerGetsCollectable(PlayerCube playerCube)
		{
			// A hidden hologram marks the pickup as already collected, so repeated triggers give
			// nothing.
			if (!hologram.activeSelf)
			{
				return;
			}

			AudioController.PlaySFX(AudioClipList.GetSFXClip(SFXEnum.CollectableTriggered));

			if (CollectibleType == CollectibleTypes.Function)
			{
				playerCube.GiveFunctionUses(numberOfBlocks);
			}
			else
			{
				foreach (CodeBlock codeBlock in codeBlockList)
				{
					playerCube.AddCodeBlocksOfType(codeBlock, numberOfBlocks);
				}
			}

			// Hiding the hologram before the HUD refresh lets the remaining count see this pickup
			// as taken.
			hologram.SetActive(false);
			particleObj.SetActive(true);

			SpawnDependencies.Instance.levelHUDScript.RefreshNumOfCollectablesRemaining();
			SpawnDependencies.Instance.levelHUDScript.blocksRemainingAnimationHelper.PlayAnimationByName("Buzz", true);
		}
	}
}
