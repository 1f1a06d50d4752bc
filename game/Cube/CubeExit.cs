/*
 * When a cube calls Activate, an exit sound plays and a coroutine shows particles, marks the cube
 * as exiting and aligns it with the attached surface. It parents a copy of the block under that
 * surface to the cube and hides the original block's renderers and lights. After 1.25 seconds of
 * unpaused time it destroys the copy, flags the level finished and hands control back to the cube
 * through FinishedLevelExit.
 */
using UnityEngine;
using System.Collections;

namespace Cube
{
    public class CubeExit : MonoBehaviour
    {
        [SerializeField] internal Surface SurfaceAttached;

        [SerializeField] GameObject particleObj;

        internal void Activate(CubeMovement activatingCube)
        {
            AudioController.PlaySFX(AudioClipList.GetSFXClip(SFXEnum.CubeExitTriggered), false, false);
            StartCoroutine(ActivateCoroutine(activatingCube));
        }

        IEnumerator ActivateCoroutine(CubeMovement activatingCube)
        {
            particleObj.SetActive(true);

            activatingCube.isExitingOrEnteringLevel = true;
            activatingCube.transform.rotation = SurfaceAttached.WorldObject.transform.rotation;

            // The block is looked up by the grid cell of the surface's world position.
            Block blockUnder = GameController.GetBlockAtPosition(new Grid3(SurfaceAttached.WorldObject.transform.position));

            // Instantiate a cube that is the same as the block being stood on
            GameObject blockClone = Instantiate(blockUnder.WorldObject, activatingCube.innerObject.transform);
            blockClone.transform.rotation = blockUnder.WorldObject.transform.rotation;
            // The copy is placed at the negative of its own world forward vector, in the cube's
            // local space.
            blockClone.transform.localPosition = Vector3.zero - blockClone.transform.forward;

            MeshRenderer[] renderers = blockUnder.WorldObject.GetComponentsInChildren<MeshRenderer>();

            // The original block stays hidden; nothing here turns its renderers or lights back on.
            foreach (MeshRenderer renderer in renderers)
            {
                renderer.enabled = false;
            }

            Light[] lights = blockUnder.WorldObject.GetComponentsInChildren<Light>();

            foreach (Light light in lights)
            {
                light.enabled = false;
            }

            AnimationHelper playerAnimHelper = activatingCube.GetComponent<AnimationHelper>();
            playerAnimHelper.PlayAnimationByName("ExitLevel");

            const float yieldTime = 1.25f;
            float currentTime = 0;

            // Time only accumulates while unpaused, so pausing stretches the sequence.
            while (currentTime < yieldTime)
            {
                yield return null;

                if (!GameController.Instance.IsPaused)
                {
                    currentTime += Time.deltaTime;
                }
            }

            Destroy(blockClone);

            // The finished flag is set before the cube is told the exit is done.
            GameController.Instance.LastLevelFinished = true;
            activatingCube.FinishedLevelExit(this);
        }
    }
}
