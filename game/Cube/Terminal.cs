/*
 * Runs one hacking-terminal session. Activation spawns a robot, hands the camera to it and opens
 * the code panel. Each code block goes through ExecuteCommand, which advances every bomb one step
 * and queues a robot command. DeactivateTerminal ends the session and returns the camera and
 * control to the player cube. Objects the robot's program can change (pushed cubes, bombs,
 * stepped-on surfaces) are recorded on their first change as inactive clones in the three starting
 * maps, and ResetAffectedObjects uses those clones to put the level back before a new run.
 * PlayerActivatesTerminal must run first, because it sets currentPlayerCube and targetRobot, which
 * the later steps use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CodeBlocks;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Cube
{
    public class Terminal : MonoBehaviour
    {

        [SerializeField]
        private GameObject robotPrefab;

        public Vector3 originalCameraPosition;
        public Transform originalCameraParent;
        internal Robot targetRobot;

        public PlayerCube currentPlayerCube;
        private Grid3 startingMovablePosition;
        private Quaternion startingMovableRotation;
        internal GameObject robotStartingObject;
        private Vector3 startingRotationPoint;
        private Vector3 startingRotationAxis;
        private Quaternion startingCamContainerRotation;

        internal static Terminal currentActiveTerminal;
        internal CodeInterfacePanel codeInterfacePanel;
        public Vector3 _Camera_Position_Offset = new Vector3(0, 2, 6);
        public Vector3 _Camera_Rotation_Offset = new Vector3(20, -200, 120);

        private GameObject camContainer;
        private int robotCount = 0;
        public Surface SurfaceAttached;

        /// <summary>
        /// Each map links a live object to an inactive clone taken before that object's first
        /// change in the session; ResetAffectedObjects consumes and clears them.
        /// </summary>
        internal Dictionary<GameObject, GameObject> bombStartingMap = new Dictionary<GameObject, GameObject>();
        internal Dictionary<GameObject, GameObject> movableCubeStartingMap = new Dictionary<GameObject, GameObject>();
        internal Dictionary<Surface, GameObject> surfaceStartingMap = new Dictionary<Surface, GameObject>();

        /// <summary>
        /// In game, the terminal registers its own empty command queue. In the
        /// Scene_HackingInterface scene it finds the panel and loads its puzzle directly instead.
        /// </summary>
        private void Start()
        {
            if (GameController.IsInGame())
                CommandQueue.Instance._terminalCommandQueueMap.Add(this, new Queue<Command>());
            else if (SceneManager.GetActiveScene().name == "Scene_HackingInterface")
            {
                codeInterfacePanel = FindObjectOfType<CodeInterfacePanel>();
                codeInterfacePanel.LoadPuzzle(this);
            }
        }

        /// <summary>
        /// Spawns are numbered Robot_1, Robot_2 and so on. The robot appears one cell in front of
        /// the terminal. LookAt then turns it so that its forward is the terminal's up and its up
        /// is the terminal's forward, and the indicator under its spawn cell is closed.
        /// </summary>
        private GameObject SpawnRobot()
        {
            robotCount++;
            GameObject newRobot = Instantiate(robotPrefab, transform.position + transform.forward, transform.rotation, LevelLoader.currentLevelHolderTransform);
            newRobot.name = "Robot_" + robotCount;
            newRobot.transform.LookAt(newRobot.transform.position + transform.up, transform.forward);
            Robot robotScript = newRobot.GetComponent<Robot>();
            robotScript.GetSurfaceUnderCurrentPosition().Close3DIndicator();
            robotScript.Terminal = this;
            newRobot.transform.SetParent(LevelLoader.currentLevelHolderTransform, true);

            return newRobot;
        }

        /// <summary>
        /// Refuses to open while collectables remain, showing the warning panel instead. Otherwise
        /// order matters: currentPlayerCube is set before ResetAffectedObjects, which reads it to
        /// find the camera container and spawns the targetRobot used right after.
        /// </summary>
        public void PlayerActivatesTerminal(PlayerCube playerCube)
        {
            if (GameController.Instance._currentLevel.GetRemainingCollectables() > 0)
            {
                SpawnDependencies.Instance.CollectablesWarningPanel.SetActive(true);
                SpawnDependencies.Instance.CollectablesWarningPanel.GetComponent<CollectableWarningPanel>().Init();
                return;
            }

            if (TutorialControl.Instance._tutorialTerminal)
                TutorialControl.Instance.SetTutorialButtonActive(Trigger.Terminal, true);

            currentActiveTerminal = this;
            GameController.ActivateTerminal();
            currentPlayerCube = playerCube;
            ResetAffectedObjects();
            targetRobot.gameObject.SetActive(true);
            currentPlayerCube.gameObject.SetActive(false);

            // The camera container is taken from the player cube once and kept for later sessions.
            if (!camContainer)
                camContainer = playerCube.GetComponent<CubeMovement>()._cameraContainerTransform.gameObject;

            CameraFollowTransform camFollow = camContainer.GetComponent<CameraFollowTransform>();
            camFollow.SetTarget(targetRobot.transform.GetChild(0));

            // The code panel is created on the first activation and reused afterwards; each
            // activation shows its parent and reloads the puzzle.
            if (!codeInterfacePanel)
            {
                GameObject cloneCodePanel = SpawnDependencies.Instance.SpawnNewCodeBlockInterfaceObject(this);
                codeInterfacePanel = cloneCodePanel.GetComponentInChildren<CodeInterfacePanel>();
            }

            GameController.Instance.currentCodeInterfacePanel = codeInterfacePanel;
            codeInterfacePanel.transform.parent.gameObject.SetActive(true);
            codeInterfacePanel.LoadPuzzle(this);
            GameController.ShowBotBlocks();

            playerCube.movement.UsingTerminal = true;
        }

        private void SetFixedCamera()
        {
            if (!camContainer)
                camContainer = GameObject.FindGameObjectWithTag("CamContainer");

            camContainer.GetComponent<CameraTransparencies>().ClearTransparencies();
        }

        /// <summary>
        /// Parents the main camera to the terminal at the fixed offsets and remembers the previous
        /// parent for ResetCameraForTerminal.
        /// </summary>
        private void SetCameraForTerminal()
        {
            originalCameraPosition = Camera.main.transform.position;
            originalCameraParent = Camera.main.transform.parent;
            Camera.main.transform.SetParent(transform);
            Camera.main.transform.localPosition = _Camera_Position_Offset;
            Camera.main.transform.localRotation = Quaternion.Euler(_Camera_Rotation_Offset);
        }

        private void ResetCameraForTerminal()
        {
            Camera.main.transform.SetParent(originalCameraParent);
            Camera.main.transform.localPosition = originalCameraPosition;
            Camera.main.transform.localRotation = Quaternion.Euler(0, 0, 0);
        }

        /// <summary>
        /// Every tick first advances all bombs one cell, even for WaitCommand. It then maps the
        /// code block's class name to a robot command on this terminal's queue; unknown names
        /// throw.
        /// </summary>
        internal void ExecuteCommand(CommandCodeBlock commandCodeBlock)
        {
            if (targetRobot == null)
                throw new System.NullReferenceException("Terminal Target Moveable Is Null");

            MoveBombsOnTick();

            switch (commandCodeBlock.GetType().Name)
            {
                case nameof(MoveForwardCommand):
                    CommandQueue.QueueCommand(this, new MoveForward(targetRobot));
                    break;

                case nameof(RotateLeftCommand):
                    CommandQueue.QueueCommand(this, new RotateLeft(targetRobot));
                    break;

                case nameof(RotateRightCommand):
                    CommandQueue.QueueCommand(this, new RotateRight(targetRobot));
                    break;

                case nameof(FireLaserCommand):
                    CommandQueue.QueueCommand(this, new FireLaser(targetRobot.laser));
                    break;

                case nameof(WaitCommand):
                    break;

                default:
                    throw new System.InvalidOperationException(string.Format("Command Class Name ({0}) Not Recognised", commandCodeBlock.GetType().Name));
            }
        }

        /// <summary>
        /// Before a bomb first moves in this session, an inactive clone of it is stored in
        /// bombStartingMap for ResetBombs.
        /// </summary>
        private void MoveBombsOnTick()
        {
            BombMovement[] bombs = FindObjectsOfType<BombMovement>();

            foreach (BombMovement bomb in bombs)
            {
                if (!bombStartingMap.ContainsKey(bomb.gameObject))
                {
                    // Beside the bomb in the level, so that it goes with the level.
                    GameObject startingClone = Instantiate(bomb.gameObject, bomb.transform.parent);
                    startingClone.SetActive(false);
                    bombStartingMap.Add(bomb.gameObject, startingClone);
                }

                bomb.Move(Grid3.Forward);
            }
        }

        /// <summary>
        /// Cubes, bombs and surfaces are restored before the robot, so the new robot's spawn reads
        /// the restored surface beneath it.
        /// </summary>
        internal void ResetAffectedObjects()
        {
            ResetMovableCubes();
            ResetSurfaces();
            ResetBombs();
            ResetTargetRobot();
        }

        /// <summary>
        /// Any previous robot plays UnSpawn and is destroyed one second later, while the new one
        /// spawns at once; the camera then follows the new robot's first child.
        /// </summary>
        private void ResetTargetRobot()
        {
            if (!camContainer)
                camContainer = currentPlayerCube.GetComponent<CubeMovement>()._cameraContainerTransform.gameObject;

            if (targetRobot)
            {
                targetRobot.animator.Play("UnSpawn", -1, 0f);
                Destroy(targetRobot.gameObject, 1f);
            }

            targetRobot = SpawnRobot().GetComponent<Robot>();

            CameraFollowTransform camFollow = camContainer.GetComponent<CameraFollowTransform>();
            camFollow.SetTarget(targetRobot.transform.GetChild(0));
        }
        /// <summary>
        /// Each recorded surface gets its clone back as WorldObject and the live object is
        /// destroyed. Clearing the map lets the next run snapshot afresh.
        /// </summary>
        private void ResetSurfaces()
        {
            foreach (KeyValuePair<Surface, GameObject> kvp in surfaceStartingMap)
            {
                Surface surface = kvp.Key;
                GameObject startingClone = kvp.Value;
                Destroy(surface.WorldObject);
                surface.WorldObject = startingClone;

                startingClone.SetActive(true);
            }

            surfaceStartingMap.Clear();
        }
        private void ResetMovableCubes()
        {
            ResetLevelObjects(movableCubeStartingMap);
        }
        private void ResetBombs()
        {
            ResetLevelObjects(bombStartingMap);
        }
        /// <summary>
        /// For example, a cube pushed from (1,0,0) to (2,0,0): the grid entry at (2,0,0)'s index is
        /// emptied and the live cube destroyed. A new Block holding the activated clone is then set
        /// at (1,0,0)'s index.
        /// </summary>
        private void ResetLevelObjects(Dictionary<GameObject, GameObject> objectActiveCloneMap)
        {
            Level level = GameController.Instance._currentLevel;
            Grid3 originalPosition;
            Grid3 startingClonePosition;

            foreach (KeyValuePair<GameObject, GameObject> kvp in objectActiveCloneMap)
            {
                GameObject obj = kvp.Key;
                GameObject startingClone = kvp.Value;
                originalPosition = new Grid3(obj.transform.position);
                startingClonePosition = new Grid3(startingClone.transform.position);

                // Objects that never moved are left alone and their unused clones destroyed.
                if (originalPosition != startingClonePosition)
                {
                    //Clear Position
                    Grid3 indexAtOriginalPosition = level.WorldPositionToLevelIndex(originalPosition);
                    Destroy(obj);
                    // The level grid is updated alongside the objects, clearing the old cell and
                    // placing a new block at the start cell.
                    level._blocks[indexAtOriginalPosition.x, indexAtOriginalPosition.y, indexAtOriginalPosition.z] = null;

                    //Add Back To Start Position
                    Grid3 indexAtStartingClonePosition = level.WorldPositionToLevelIndex(startingClonePosition);
                    // A restored object is registered as the bomb or movable cube it is.
                    Block newStartingPositionBlock = new Block(startingClone.GetComponent<BombMovement>() ? BlockTypes.Bomb : BlockTypes.MovableCube, startingClonePosition);
                    level._blocks[indexAtStartingClonePosition.x, indexAtStartingClonePosition.y, indexAtStartingClonePosition.z] = newStartingPositionBlock;
                    newStartingPositionBlock.WorldObject = startingClone;
                    newStartingPositionBlock.WorldObject.SetActive(true);
                }
                else
                {
                    Destroy(startingClone);
                }
            }

            objectActiveCloneMap.Clear();
        }

        /// <summary>
        /// puzzleCompleted picks the panel animation. It also decides whether the player cube is
        /// moved onto the robot's exit cell and heading, or the camera is swung back toward the
        /// terminal. returningToMainMenu keeps the cube hidden and skips the delayed panel
        /// shutdown.
        /// </summary>
        internal void DeactivateTerminal(bool puzzleCompleted, bool returningToMainMenu = false)
        {
            currentActiveTerminal = null;
            codeInterfacePanel.sequence.StopExecution(puzzleCompleted, returningToMainMenu);
            codeInterfacePanel.sequence.executeButton.interactable = false;
            TutorialControl.Instance.SetTutorialButtonActive(Trigger.Terminal, false);
            if (!puzzleCompleted)
            {
                codeInterfacePanel.AnimHelper.PlayAnimationByName("Close");
                codeInterfacePanel.executeButtonAnimationHelper.PlayAnimationByName("Retract");
            }
            else
            {
                codeInterfacePanel.AnimHelper.PlayAnimationByName("CloseFromRetracted");
            }

            // The robot is hidden here but is still read below for its position, and it is
            // destroyed a second later.
            targetRobot.gameObject.SetActive(false);
            codeInterfacePanel.library.ClearCodeBlocks();
            // Leaving the level from a terminal shows neither the HUD nor the cube in the menus.
            if (!returningToMainMenu) StartCoroutine(DisableCodeBlockInterfaceDelayed());
            currentPlayerCube.gameObject.SetActive(!returningToMainMenu);
            CameraFollowTransform camFollow = camContainer.GetComponent<CameraFollowTransform>();

            if (puzzleCompleted)
            {
                //Move characther to target robot exit
                currentPlayerCube.GetComponent<CubeMovement>().CurrentPosition = targetRobot.CurrentPosition;
                currentPlayerCube.transform.rotation = targetRobot.transform.rotation;

                AudioController.PlaySFX(AudioClipList.GetSFXClip(SFXEnum.RobotExitTriggered));
            }
            else
            {
                camFollow.SetRotation(
                    Quaternion.LookRotation(gameObject.transform.up, gameObject.transform.forward),
                    yRotation: -1.25f); //Move camera back
            }

            if (targetRobot)
            {
                Destroy(targetRobot.gameObject, 1f);
                targetRobot = null;
            }

            // Without a player cube, the camera target, cube control and bot blocks are left as
            // they are.
            if (currentPlayerCube == null)
                return;

            camFollow.SetTarget(currentPlayerCube.transform);
            currentPlayerCube.GetComponent<CubeMovement>().UsingTerminal = false;
            currentPlayerCube = null;
            GameController.Instance.currentCodeInterfacePanel = null;
            GameController.HideBotBlocks();
        }

        /// <summary>
        /// Waits until the panel's x anchor has slid past minus its width, for example below -400
        /// for a panel 400 wide. Only then does it hide the panel's parent and call
        /// GameController.DeactivateTerminal.
        /// </summary>
        private IEnumerator DisableCodeBlockInterfaceDelayed()
        {
            RectTransform rectT = (RectTransform)codeInterfacePanel.transform;

            while (rectT.anchoredPosition.x > -1f * rectT.rect.width) //Allow tweens to run completely
                yield return null;

            codeInterfacePanel.transform.parent.gameObject.SetActive(false);
            GameController.DeactivateTerminal();
        }

        /// <summary>
        /// A terminal destroyed while its robot is alive starts that robot's UnSpawn animation.
        /// </summary>
        private void OnDestroy()
        {
            if (targetRobot)
                targetRobot.animator.Play("UnSpawn", -1, 0f);
        }
    }
}
