/*
 * Tracks how many of each code block and how many function uses the player cube holds, and stages
 * its entry into a level. Reset empties these counts, optionally seeds fixed ones, marks movement
 * as entering, and turns the cube to match the surface under it. It then puts a copy of the block
 * at that surface's position under the cube's inner object, hides the original block's renderers
 * and plays "EnterLevel". EnterLevelAnimationFinished undoes this staging, so Reset must run
 * before it.
 */
using CodeBlocks;
using System.Collections.Generic;
using UnityEngine;

namespace Cube
{
    [RequireComponent(typeof(CubeMovement))]
    public class PlayerCube : MonoBehaviour
    {
        public bool addTempCodeBlocks = false;
        public int numOfFunctionUses = 0;

        internal CubeMovement movement;
        /// <summary>
        /// Count per block type; AddCodeBlocksOfType adds to an existing count, so holding 10 and
        /// adding 3 gives 13.
        /// </summary>
        internal Dictionary<CodeBlock, int> codeBlockNumMap = new Dictionary<CodeBlock, int>();
        GameObject blockClone;
        MeshRenderer[] renderers;

        void Start()
        {
            movement = GetComponent<CubeMovement>();
        }

        internal void AddCodeBlocksOfType(CodeBlock codeBlock, int numberOfBlocks)
        {
            if (codeBlockNumMap.ContainsKey(codeBlock))
            {
                this.codeBlockNumMap[codeBlock] += numberOfBlocks;
            }
            else
            {
                codeBlockNumMap.Add(codeBlock, numberOfBlocks);
            }
        }

        internal void Reset()
        {
            codeBlockNumMap.Clear();
            numOfFunctionUses = 0;
            if (addTempCodeBlocks)
            {
                // The map was just cleared, so the Add calls there hit no existing key.
                TempAddCodeBlocks();
            }

            CubeMovement movement = GetComponent<CubeMovement>();
            movement.isExitingOrEnteringLevel = true;

            Surface surface = GetComponent<CubeMovement>().GetSurfaceUnderCurrentPositionNew();

            transform.rotation = surface.WorldObject.transform.rotation;

            Block block = GameController.GetBlockAtPosition(new Grid3(surface.WorldObject.transform.position));
            blockClone = Object.Instantiate(block.WorldObject, movement.innerObject.transform);
            blockClone.transform.rotation = block.WorldObject.transform.rotation;
            // Places the copy one unit back along its own forward axis, relative to the inner
            // object.
            blockClone.transform.localPosition = Vector3.zero - blockClone.transform.forward;
            renderers = block.WorldObject.GetComponentsInChildren<MeshRenderer>();
            // Only the copy stays visible while the animation plays.
            foreach (MeshRenderer renderer in renderers)
                renderer.enabled = false;
            AnimationHelper animationHelper = GetComponent<AnimationHelper>();

            animationHelper.PlayAnimationByName("EnterLevel");
        }

        public void EnterLevelAnimationFinished()
        {
            Destroy(blockClone);
            blockClone = null;
            // The null check skips renderers destroyed since Reset.
            foreach (MeshRenderer renderer in renderers)
                if (renderer != null) renderer.enabled = true;
            renderers = null;
            movement.IsMoving = false;
            movement.isExitingOrEnteringLevel = false;
            // With no delay left, the next move can start right away.
            movement.currentMovementDelay = 0f;
        }

        internal void GiveFunctionUses(int numberOfBlocks)
        {
            numOfFunctionUses += numberOfBlocks;
        }

        void TempAddCodeBlocks()
        {
            codeBlockNumMap.Add(MoveForwardCommand.Instance, 10);
            codeBlockNumMap.Add(RotateLeftCommand.Instance, 4);
            codeBlockNumMap.Add(RotateRightCommand.Instance, 4);
            codeBlockNumMap.Add(IfCodeBlock.Instance, 5);
            codeBlockNumMap.Add(RepeatWhileLoop.Instance, 4);
            codeBlockNumMap.Add(RepeatNTimesLoop.Instance, 4);
        }
    }
}
