/*
 * Loads a level into the scene as a coroutine. It shows a transition, unloads the current level,
 * fills the level's grid, and instantiates each block's prefab under a new holder object. It also
 * spawns surface objects for cube platforms and, outside edit mode, hides robot platforms.
 * LevelLoaded and LevelLoadedParameterless fire before the transition hides, and LevelReady fires
 * after. Unloading destroys the holder, hides the player, restores the menu camera, leaves edit
 * mode and raises the unload events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

namespace Cube
{
    public class LevelLoader : MonoBehaviour
    {
        public delegate void LevelLoadedEvent(Level levelActive);
        public static event LevelLoadedEvent LevelLoaded;
        public static event LevelLoadedEvent LevelUnloaded;
        public static event LevelLoadedEvent LevelReady;

        public delegate void LevelLoadedParameterlessEvent();
        public static event LevelLoadedParameterlessEvent LevelLoadedParameterless;
        public static event LevelLoadedParameterlessEvent LevelUnloadedParameterless;

        /// <summary>
        /// Parent of every spawned object for the current level. It is null when no level is
        /// loaded, which UnloadLevel uses to tell whether there is anything to unload.
        /// </summary>
        public static Transform currentLevelHolderTransform;

        /// <summary>
        /// Returns the enumerator without running it; the load happens only as it is iterated, for
        /// example by StartCoroutine.
        /// </summary>
        public static IEnumerator LoadLevel(Level level)
        {
            return LoadLevelRoutine(level);
        }

        private static IEnumerator LoadLevelRoutine(Level level)
        {
            yield return UI_MainMenuController.ShowTransition();

            // Must come before the new holder is created, because UnloadLevel destroys whatever
            // holder is current.
            UnloadCurrentLevel();

            // Start Spawning in world with null checks
            GameController.Instance.menuCamera.gameObject.SetActive(false);

            currentLevelHolderTransform = new GameObject("Level " + level.LevelName).transform;
            // Builds the grid and sets SpawnSurface before any objects are spawned.
            level.FillLevel();
            List<Block> blocksInLevel = level.Blocks;
            if (blocksInLevel != null && blocksInLevel.Count > 0)
            {
                foreach (Block blockInLevel in blocksInLevel)
                {
                    // BlockList lookups can throw ArgumentOutOfRangeException, which is an
                    // ArgumentException, for a non-positive type value. The block's details are
                    // then logged, and a new exception stops the load before any load event fires.
                    try
                    {
                        // Instantiate blocks first
                        GameObject blockPrefab = BlockList.GetBlockPrefab(blockInLevel.BlockType);
                        GameObject blockObject = Instantiate(blockPrefab, currentLevelHolderTransform);
                        blockObject.transform.position = blockInLevel.Position.ToVector3();
                        blockInLevel.WorldObject = blockObject;
                        blockInLevel.BlockObjectScript = blockObject.GetComponent<BlockObject>();

                        // Surfaces must only be spawned for platforms, as they are taken into account in 
                        // spawn block check. (terminals do not auto spawn)
                        if (blockInLevel.BlockType == BlockTypes.CubePlatform)
                        {
                            CreateSurfaceObjectsForBlock(blockInLevel);
                        }

                        // Pool robot spawn blocks and disable them (robots will be spawned during runtime)
                        if (GameController.Instance.Editing == false)
                        {
                            if (blockInLevel.BlockType == BlockTypes.RobotPlatform
                                || blockInLevel.BlockType == BlockTypes.RedRobotPlatform
                                || blockInLevel.BlockType == BlockTypes.GreenRobotPlatform
                                || blockInLevel.BlockType == BlockTypes.BlueRobotPlatform)
                            {
                                // Clearing IsActive makes the grid treat the cell as free for
                                // movement.
                                blockInLevel.BlockObjectScript.UnSpawn();
                                blockInLevel.IsActive = false;
                            }
                        }
                    }
                    catch (ArgumentException)
                    {
                        Debug.LogWarning("Level: " + level.LevelName);
                        Debug.LogWarning("Block Type: " + blockInLevel.BlockType);
                        Debug.LogWarning("Grid XYZ: " + blockInLevel.Position.ToString());
                        throw new ArgumentException("Invalid Block In Level");
                    }
                }
            }

            // Send OnLevelLoaded event, this will probably change.
            if (LevelLoaded != null)
            {
                LevelLoaded(level);
            }

            if (LevelLoadedParameterless != null)
            {
                LevelLoadedParameterless();
            }

            yield return UI_MainMenuController.HideTransition();

            // LevelReady fires only after the transition has finished hiding.
            FinishLoadingLevel(level);
        }

        private static void FinishLoadingLevel(Level level)
        {
            if (LevelReady != null)
                LevelReady(level);
        }

        /// <summary>
        /// Closes and clears tutorials, then unloads the level GameController holds as current.
        /// </summary>
        internal static void UnloadCurrentLevel()
        {
            TutorialControl.Instance.CloseTutorials();
            TutorialControl.Instance.ClearTutorials();
            UnloadLevel(GameController.Instance._currentLevel);
        }

        internal static void UnloadLevel(Level level)
        {
            // Nothing is loaded, so no cleanup happens and no unload events fire.
            if (!currentLevelHolderTransform)
            {
                return;
            }
            // Resets the main camera's viewport to the full screen.
            Camera.main.rect = new Rect(0, 0, 1, 1);
            Destroy(currentLevelHolderTransform.gameObject);
            currentLevelHolderTransform = null;

            if (GameObject.FindGameObjectWithTag("Player"))
            {
                CubeMovement player = GameObject.FindGameObjectWithTag("Player").GetComponent<CubeMovement>();
                player.gameObject.SetActive(false);
            }
            GameController.Instance.menuCamera.gameObject.SetActive(true);
            GameController.Instance.Editing = false;

            LevelUnloaded(level);

            if (LevelUnloadedParameterless != null)
            {
                LevelUnloadedParameterless();
            }
        }



        /// <summary>
        /// Replaces the block's map with a new one built from its list, so earlier map entries are
        /// dropped without their objects being destroyed. Empty surfaces get no object and no map
        /// entry. Each object is parented to the block, centred on it, and turned by LookRotation
        /// with the surface direction as forward and its Rotation direction as up. If two listed
        /// surfaces share a direction, the second is kept and the first's object is destroyed by
        /// AddSurface.
        /// </summary>
        private static void CreateSurfaceObjectsForBlock(Block block)
        {
            block.DirectionSurfaceMap = new Dictionary<Direction, Surface>();
            foreach(Surface surface in block.Surfaces)
            {
                if (surface.SurfaceType == SurfaceTypes.Empty)
                {
                    continue;
                }
                // Start building this surface in here, need rotation information, and the surface type, which should come out as an int
                GameObject surfacePrefab = BlockList.GetSurfacePrefab(surface.SurfaceType);
                GameObject surfaceObject = Instantiate(surfacePrefab, block.WorldObject.transform);
                surfaceObject.transform.position = block.Position.ToVector3();
                Quaternion rotation = Quaternion.LookRotation(Grid3.DirectionToGrid3(surface.Direction).ToVector3(), Grid3.DirectionToGrid3(surface.Rotation).ToVector3());

                surfaceObject.transform.rotation = rotation;
                surface.WorldObject = surfaceObject;
                block.AddSurface(surface.Direction, surface);
                if (surface.SurfaceType == SurfaceTypes.Terminal)
                {
                    // Terminal and CubeExit components get a reference back to their surface data.
                    surface.WorldObject.GetComponent<Terminal>().SurfaceAttached = surface;
                }
                if (surface.SurfaceType == SurfaceTypes.CubeExit)
                {
                    surface.WorldObject.GetComponent<CubeExit>().SurfaceAttached = surface;
                }
            }
        }
    }
}
