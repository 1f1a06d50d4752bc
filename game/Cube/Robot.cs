/*
 * Drives one code-controlled robot on the cube grid. A companion RobotMovement, nextMove, stays
 * one step ahead: it previews the cell and heading the next forward move would reach. Move copies
 * that pose onto the robot, then asks nextMove to look one step further. Moving also plays the
 * matching animation, pushes a movable cube that is in the way, swaps the 3D indicators, and
 * records starting clones of stepped-on surfaces into the owning Terminal's maps so that the
 * Terminal can restore the level later. Rotate turns in place by 90 degrees and re-aims nextMove.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Cube
{
    public class Robot : MonoBehaviour, IMoveable, IRotatable
    {

        public Animator animator;

        public Terminal _terminal;
        /// <summary>
        /// Assigning through this property, unlike the public field, also starts
        /// SetInitialAnimationSpeed; Terminal.SpawnRobot assigns it this way.
        /// </summary>
        public Terminal Terminal
        {
            get => _terminal;
            set => SetTerminal(value);
        }
        private void SetTerminal(Terminal value)
        {
            _terminal = value;
            StartCoroutine(SetInitialAnimationSpeed());
        }

        public RobotMovement nextMove;

        /// <summary>
        /// Always reports false and ignores assignments.
        /// </summary>
        public bool UsingTerminal { get => false; set { } }

        private bool _isMoving;
        public bool IsMoving { get => _isMoving; set { _isMoving = value; } }
        /// <summary>
        /// Plays Spawn, then reparents nextMove under the level holder so that it is positioned
        /// independently of the robot, puts it on the robot's cell and previews the first forward
        /// step.
        /// </summary>
        private void Start()
        {
            animator.Play("Spawn", -1, AnimationTime);
            nextMove.transform.SetParent(LevelLoader.currentLevelHolderTransform);
            nextMove.CurrentPosition = CurrentPosition;
            nextMove.Move(Grid3.Forward);
        }

        /// <summary>
        /// The check runs at the end of the frame in which Terminal was assigned. In fast-forward
        /// the animator speed is divided by the multiplier, so a multiplier of 0.5 doubles the
        /// speed.
        /// </summary>
        private IEnumerator SetInitialAnimationSpeed()
        {
            yield return new WaitForEndOfFrame();
            if (Terminal.codeInterfacePanel.sequence.IsFastForward)
                animator.speed /= Terminal.codeInterfacePanel.fastForwardWaitMultiplier;
        }

        /// <summary>
        /// Reading converts the world position to a Grid3 cell; writing places the robot at that
        /// cell's Vector3.
        /// </summary>
        public Grid3 CurrentPosition { get => new Grid3(transform.position); set => transform.position = value.ToVector3(); }
        public Quaternion CurrentRotation { get => transform.rotation; set => transform.rotation = value; }
        public float RotationSpeed { get => _rotationSpeed; set => _rotationSpeed = value; }

        /// <summary>
        /// Returns at once while _isMoving is set. The clip is chosen from nextMove.movementType,
        /// which nextMove's previous Move set: Up and Down play the climb and descend clips, and
        /// anything else walks forward, first pushing any movable cube in nextMove's cell.
        /// moveDirection is not used for the robot's own step; it is only passed on to nextMove.
        /// </summary>
        public void Move(Grid3 moveDirection)
        {
            if (_isMoving)
                return;

            Block blockInForwardPosition = GameController.Instance._currentLevel.GetBlockAtPosition(nextMove.CurrentPosition);

            if (nextMove.movementType == Direction.Up)
                animator.Play("Move_Up", -1, AnimationTime);
            else if (nextMove.movementType == Direction.Down)
                animator.Play("Move_Down", -1, AnimationTime);
            else
            {
                if (blockInForwardPosition is {BlockType: BlockTypes.MovableCube})
                    PushMovableCube(blockInForwardPosition);

                animator.Play("Move_Forward", -1, AnimationTime);
            }

            // The indicators are swapped before the robot moves: the surface under nextMove's
            // cell, where the robot will stand, is closed, and the one under the robot's old cell
            // is reopened.
            nextMove.GetSurfaceUnderCurrentPosition().Close3DIndicator();
            GetSurfaceUnderCurrentPosition().Open3DIndicator();
            
            // Rotation and position must both be copied before CheckCurrentPositionState, which
            // finds the surface below from transform.up. nextMove then previews the following step
            // from the same pose.
            transform.rotation = nextMove.transform.rotation;
            CurrentPosition = nextMove.CurrentPosition;
            CheckCurrentPositionState();
            nextMove.Move(moveDirection);

            AudioController.PlaySFX(AudioClipList.GetSFXClip(SFXEnum.RobotMovement));
        }

        /// <summary>
        /// The first push of a given cube in a Terminal session stores an inactive clone of it in
        /// movableCubeStartingMap for ResetLevelObjects; later pushes reuse that entry.
        /// </summary>
        private void PushMovableCube(Block blockInForwardPosition)
        {
            if (!Terminal.movableCubeStartingMap.ContainsKey(blockInForwardPosition.WorldObject))
            {
                // Beside the cube in the level, so that it goes with the level.
                GameObject startingClone = Instantiate(blockInForwardPosition.WorldObject, blockInForwardPosition.WorldObject.transform.parent);
                startingClone.SetActive(false);
                Terminal.movableCubeStartingMap.Add(blockInForwardPosition.WorldObject, startingClone);
            }

            //Push
            CubeMovement movableCube = blockInForwardPosition.WorldObject.GetComponent<CubeMovement>();
            // Stand the cube's rig as the robot stands (its floor's up, its heading), so the cube's own
            // forward move goes the robot's way whatever the cube has rolled.
            movableCube.SetRotation(transform.rotation);
            movableCube.enabled = true;
            movableCube._cameraFollow = movableCube._cameraContainerTransform.GetComponent<CameraFollowTransform>();
            movableCube.Move(Grid3.Forward);
        }

        /// <summary>
        /// Snapshots the surface under the robot on the first visit, unless it has no WorldObject
        /// or is a terminal surface. The clone goes inactive into surfaceStartingMap for
        /// ResetSurfaces, and any CubeExit or Terminal on the clone gets SurfaceAttached from the
        /// live object. The snapshot comes before the button toggle below, so the clone keeps the
        /// state from before the visit.
        /// </summary>
        internal void CheckCurrentPositionState()
        {
            Surface currentSurface = GetSurfaceUnderCurrentPosition();

            if (currentSurface.WorldObject &&
                currentSurface.SurfaceType != SurfaceTypes.Terminal &&
                !Terminal.surfaceStartingMap.ContainsKey(currentSurface))
            {
                GameObject startingClone = Instantiate(currentSurface.WorldObject, currentSurface.WorldObject.transform.parent);
                startingClone.SetActive(false);
                Terminal.surfaceStartingMap.Add(currentSurface, startingClone);

                //Add states
                {
                    CubeExit cubeExit = startingClone.GetComponent<CubeExit>();
                    if (cubeExit)
                        cubeExit.SurfaceAttached = currentSurface.WorldObject.GetComponent<CubeExit>().SurfaceAttached;

                    Terminal terminal = startingClone.GetComponent<Terminal>();
                    if (terminal)
                        terminal.SurfaceAttached = currentSurface.WorldObject.GetComponent<Terminal>().SurfaceAttached;
                }
            }

            switch (currentSurface.SurfaceType)
            {
                case SurfaceTypes.Button:
                    Debug.Log("Robot On Button");
                    // Each visit flips the button, so a second visit turns it back.
                    currentSurface.WorldObject.GetComponent<ButtonSurface>().IsOn ^= true;
                    break;
            }
        }

        /// <summary>
        /// The block is the cell one step against transform.up, and the result is that block's face
        /// in transform.up's direction. For example, a robot at (2,3,1) with up (0,1,0) reads block
        /// (2,2,1). Throws if that cell holds no block.
        /// </summary>
        public Surface GetSurfaceUnderCurrentPosition()
        {
            Grid3 _robotOccupiedPosition = CurrentPosition;
            Grid3 assumedBlockPosition = new Grid3(new Vector3(_robotOccupiedPosition.x, _robotOccupiedPosition.y, _robotOccupiedPosition.z) + -1f * transform.up);
            Block underneathBlock = GameController.GetBlockAtPosition(assumedBlockPosition);

            if (underneathBlock == null)
                throw new NullReferenceException("No Block Underneath Robot");

            Direction direction = new Grid3(transform.up).ToDirection();
            return underneathBlock.GetSurfaceInDirection(direction);
        }

        /// <summary>
        /// Turns 90 degrees about the robot's own y axis, negative for left, then puts nextMove
        /// back on the robot's cell and heading and previews again. Any other direction does
        /// nothing.
        /// </summary>
        public void Rotate(Direction direction)
        {
            switch (direction)
            {
                case Direction.Left:
                    animator.Play("Turn_Left", -1, AnimationTime);
                    transform.Rotate(new Vector3(0f, -90f, 0f)); //Discrete rotation left
                    nextMove.CurrentPosition = CurrentPosition;
                    nextMove.transform.rotation = CurrentRotation;
                    nextMove.Move(Grid3.Forward);
                    AudioController.PlaySFX(AudioClipList.GetSFXClip(SFXEnum.RobotMovement));
                    break;
                case Direction.Right:
                    animator.Play("Turn_Right", -1, AnimationTime);
                    transform.Rotate(new Vector3(0f, 90f, 0f)); //Discrete rotation right
                    nextMove.CurrentPosition = CurrentPosition;
                    nextMove.transform.rotation = CurrentRotation;
                    nextMove.Move(Grid3.Forward);
                    AudioController.PlaySFX(AudioClipList.GetSFXClip(SFXEnum.RobotMovement));
                    break;
            }
        }

        /// <summary>
        /// A BotExit surface ends the terminal session as completed and returns true; any other
        /// surface returns false.
        /// </summary>
        internal bool CheckPositionForExit()
        {
            Surface currentPositionSurface = GetSurfaceUnderCurrentPosition();

            switch (currentPositionSurface.SurfaceType)
            {
                case SurfaceTypes.BotExit:
                    Terminal.DeactivateTerminal(true);
                    return true;
            }

            return false;
        }

        /// <summary>
        /// nextMove was reparented under the level holder in Start, so it has to be destroyed
        /// separately.
        /// </summary>
        private void OnDestroy()
        {
            Destroy(nextMove.gameObject);
        }

        internal float AnimationTime => _animationTime;

        public Laser laser;
        internal bool toBeDestroyed;
        private float _rotationSpeed;
        private float _animationTime;
    }
}
