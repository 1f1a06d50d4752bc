/*
 * Moves a cube one grid cell at a time by rolling it 90 degrees about one of its edges, with the
 * camera turning along when the cube goes over an edge onto another face. InputControls calls
 * Move, which checks a set of gates, asks GameController for the target cell, and derives a pivot
 * point and axis from camera-relative directions. RotateToPosition then rolls the cube over
 * several frames, and CheckPositionState reacts to the cell it lands on. IsMoving is the shared
 * busy flag. Awake must run before any move, because it computes the roll speed and finds the
 * camera follower that the IsMoving setter writes to.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Cube
{
    /// <summary>
    /// Awake calls Init on this component, so the cube cannot receive input without it.
    /// </summary>
    [RequireComponent(typeof(InputControls))]
    public class CubeMovement : MonoBehaviour, IMoveable
    {
        public CameraFollowTransform objectFollowCamera;


        /// <summary>
        /// Seconds one roll should take. Awake divides the 90-degree step by it to get _moveSpeed.
        /// </summary>
        [Header("Speed settings")]
        [SerializeField]
        private float _moveTimePerSpace;
        /// <summary>
        /// Degrees per second for RotateToPosition. For example, 90 / 0.25 s gives 360 degrees per
        /// second. A value of zero for _moveTimePerSpace gives infinity here, and then each roll
        /// finishes in a single frame because of the clamp in RotateToPosition.
        /// </summary>
        private float _moveSpeed;

        [Header("Transforms")]
        // Pivot point: position, empty space is used as a parent
        [SerializeField] public Transform innerObject; // The character transform


        /// <summary>
        /// Transform that RotateToPosition swings around _rotationPoint.
        /// </summary>
        [SerializeField] private Transform _cubeTransform;

        // Pivot point: bottom center on the edge of the cube
        [SerializeField] internal Transform _cameraContainerTransform;
        // Camera target to check current rotation of the camera
        [SerializeField] internal Transform _cameraTransfrom;
        // Used to move the camera
        internal CameraFollowTransform _cameraFollow;

        /// <summary>
        /// While its Value is true, Move ignores input.
        /// </summary>
        [SerializeField] private BoolVariable IsZooming;

        // Current integer position in discrete grid
        [HideInInspector]
        public Grid3 currentPosition;

        // How often player can make a move
        public float movementDelay;
        /// <summary>
        /// Seconds since the last accepted move. Update increases it, and Move and the
        /// UsingTerminal setter reset it to 0.
        /// </summary>
        internal float currentMovementDelay;

        /// <summary>
        /// Move refuses input while this is true.
        /// </summary>
        internal bool isExitingOrEnteringLevel;

        /// <summary>
        /// Degrees the cube rolls for the current move: 90 for each grid axis the move changes.
        /// </summary>
        private float _rotationDistanceCube;
        /// <summary>
        /// Degrees the camera turns for the current move: +90, -90 or 0.
        /// </summary>
        private float _rotationDistanceCamera;

        // Position of current rotation pivot point
        public Vector3 _rotationPoint;
        // Direction of current rotation
        public Vector3 _rotationAxis;

        private bool _isMoving;

        private Grid3 _cameraDownDirection;

        public float _rotationSpeed;

        /// <summary>
        /// One grid step is a quarter turn.
        /// </summary>
        private float _rotationPerSpace = 90f;

        /// <summary>
        /// The delay counter grows every frame, so Move can compare it with movementDelay.
        /// </summary>
        public void Update()
        {
            currentMovementDelay += Time.deltaTime;
        }

        /// <summary>
        /// Setting IsMoving makes Move reject input and also tells the camera follower the cube is
        /// busy.
        /// </summary>
        internal void Freeze()
        {
            IsMoving = true;
        }

        internal void Unfreeze()
        {
            IsMoving = false;
        }

        /// <summary>
        /// The getter rebuilds the cell from the live transform, not from the cached
        /// currentPosition field. The setter updates both the field and the transform.
        /// </summary>
        public Grid3 CurrentPosition
        {
            get
            {
                return new Grid3(transform.position);
            }
            set
            {
                currentPosition = value;
                transform.position = value.ToVector3();
            }
        }

        public Quaternion CurrentRotation
        {
            get
            {
                return transform.rotation;
            }
            set
            {
                transform.rotation = value;
            }
        }

        /// <summary>
        /// The setter mirrors the flag into _cameraFollow, so the camera and the cube agree on when
        /// a roll is in progress.
        /// </summary>
        public bool IsMoving
        {
            get
            {
                return _isMoving;
            }
            set
            {
                _isMoving = value;
                _cameraFollow.CubeIsMoving = value;
            }
        }

        /// <summary>
        /// Setting this resets the delay counter, so after switching terminal use the player must
        /// wait movementDelay seconds before the next move.
        /// </summary>
        public bool UsingTerminal
        {
            get
            {
                return usingTerminal;
            }
            set
            {
                usingTerminal = value;
                currentMovementDelay = 0;
            }
        }
        private bool usingTerminal;

        public float RotationSpeed
        {
            get
            {
                return _rotationSpeed;
            }
            set
            {
                _rotationSpeed = value;
            }
        }

        private void Awake()
        {

            // Trigger initialization of the InputControls
            gameObject.GetComponent<InputControls>().Init(this);

            // Computed once here, so later changes to _moveTimePerSpace in the Inspector have no
            // effect until Awake runs again.
            _moveSpeed = _rotationPerSpace / _moveTimePerSpace;
            // _cameraFollow is only looked up when a container is assigned. Move and the IsMoving
            // setter both rely on it.
            if (_cameraContainerTransform)
            {
                _cameraFollow = _cameraContainerTransform.GetComponent<CameraFollowTransform>();
            }
        }

        private void Start()
        {
        }

        private void OnEnable()
        {
            // Subscribe and unsubscribe are paired, so a disabled cube stops refreshing its cached
            // cell.
            GameTimer.Tick += UpdatePosition;
        }

        private void OnDisable()
        {
            GameTimer.Tick -= UpdatePosition;
        }

        public void Move(Grid3 moveDirection)
        {
            // Because && binds tighter than ||, a moving camera only blocks cubes not tagged
            // MovableCube. Every other condition blocks all cubes.
            if (GameController.Instance.IsPaused || IsMoving || isExitingOrEnteringLevel || UsingTerminal ||
                _cameraFollow && _cameraFollow.IsMoving && tag != "MovableCube" ||
                IsZooming.Value)
            {
                return;
            }
            // MovableCube-tagged cubes skip the input repeat delay.
            if (currentMovementDelay < movementDelay && tag != "MovableCube")
            {
                return;
            }

            // Child BlockObjects are destroyed before the cube leaves, so they do not roll with
            // it.
            GetRidOfAttachedPlatform();

            // Surfaces around the cell being left play their Open animation.
            foreach (var surface in GameController.GetSurfacesBorderingPosition(CurrentPosition))
            {
                if (surface.WorldObject)
                {
                    var _animation = surface.WorldObject.GetComponent<AnimationHelper>();
                    if (_animation)
                    {
                        _animation.PlayAnimationByName("Open");
                    }
                }
            }

            // The input direction is turned into world space by the camera target's rotation, and
            // down by the camera container's, so controls follow the view.
            var moveDirectionOnRotation = Grid3.TransformDirection(_cameraTransfrom, moveDirection);
            var moveDownOnRotation = Grid3.TransformDirection(_cameraContainerTransform, Grid3.Down);

            var target = GameController.PositionInDirection(CurrentPosition, moveDirectionOnRotation, moveDownOnRotation);

            // An unchanged position means no move is possible, and nothing else happens.
            if (target == CurrentPosition)
            {
                return;
            }

            // Surfaces around the destination play Close before the roll starts.
            foreach (var surface in GameController.GetSurfacesBorderingPosition(target))
            {
                if (surface.WorldObject)
                {
                    var _animation = surface.WorldObject.GetComponent<AnimationHelper>();
                    if (_animation)
                    {
                        _animation.PlayAnimationByName("Close");
                    }
                }
            }

            var targetOffset = target - CurrentPosition;

            // How different rotations such as turning right and moving up
            int changedAxisCount = MultiConditional.NumberOfConditionsMet(
                new List<bool> {
                    targetOffset.x != 0,
                    targetOffset.y != 0,
                    targetOffset.z != 0,

                    }
            );
            // For a flat step with offset (1,0,0) the cube rolls 90 degrees. For a step over an
            // edge onto the face below, with offset (1,-1,0), it rolls 180 degrees.
            _rotationDistanceCube = changedAxisCount * _rotationPerSpace;
            _rotationDistanceCamera = 0f;

            // The pivot is the midpoint of the leading bottom edge, relative to the cube centre.
            // For move (1,0,0) and down (0,-1,0) this gives (0.5,-0.5,0).
            var rotationPoint = moveDirectionOnRotation.ToVector3() / 2f + moveDownOnRotation.ToVector3() / 2f;
            var rotationVector = Vector3.zero;

            // Only the axis that down lies on matters. The three branches are the same rule
            // applied to each axis.
            if (moveDownOnRotation.x != 0)
            {
                if (targetOffset.x == -moveDownOnRotation.x)
                {
                    rotationPoint.x -= moveDownOnRotation.x;
                }

                if (moveDirectionOnRotation.z != 0)
                {
                    rotationVector.y = moveDownOnRotation.x * moveDirectionOnRotation.z;

                }
                else
                {
                    rotationVector.z = -moveDownOnRotation.x * moveDirectionOnRotation.y;
                }
                // A target offset along down (going over the edge onto the face below) turns the
                // camera +90. A pure step opposite to down (climbing a wall) turns it -90. A flat
                // step leaves it at 0.
                if (targetOffset.x == moveDownOnRotation.x)
                {
                    _rotationDistanceCamera = _rotationPerSpace;
                }
                else if (targetOffset.x == -moveDownOnRotation.x && targetOffset.y ==0 && targetOffset.z ==0)
                {
                    _rotationDistanceCamera = -_rotationPerSpace;
                }
            }
            else if (moveDownOnRotation.y != 0)
            {
                // Climbing: with down (0,-1,0) and offset (1,1,0), the pivot y becomes -0.5 + 1 =
                // 0.5, which is the top front edge.
                if (targetOffset.y == -moveDownOnRotation.y)
                {
                    rotationPoint.y -= moveDownOnRotation.y;
                }
                // With down y = -1 and move x = +1, the axis becomes (0,0,-1). A positive rotation
                // about it turns +y toward +x, rolling the cube to the right.
                if (moveDirectionOnRotation.x != 0)
                {
                    rotationVector.z = moveDownOnRotation.y * moveDirectionOnRotation.x;
                }
                else
                {
                    rotationVector.x = -moveDownOnRotation.y * moveDirectionOnRotation.z;
                }

                if (targetOffset.y == moveDownOnRotation.y)
                {

                    _rotationDistanceCamera = _rotationPerSpace;
                }
                else if (targetOffset.y == -moveDownOnRotation.y && targetOffset.x == 0 && targetOffset.z == 0)
                {
                    _rotationDistanceCamera = -_rotationPerSpace;
                }
            }
            else if (moveDownOnRotation.z != 0)
            {

                if (targetOffset.z == -moveDownOnRotation.z)
                {
                    rotationPoint.z -= moveDownOnRotation.z;

                }

                if (moveDirectionOnRotation.x != 0)
                {
                    rotationVector.y = -moveDownOnRotation.z * moveDirectionOnRotation.x;
                }
                else
                {
                    rotationVector.x = moveDownOnRotation.z * moveDirectionOnRotation.y;
                }
                if (targetOffset.z == moveDownOnRotation.z)
                {
                    _rotationDistanceCamera = _rotationPerSpace;
                }
                else if (targetOffset.z == -moveDownOnRotation.z && targetOffset.y == 0 && targetOffset.x == 0)
                {
                    _rotationDistanceCamera = -_rotationPerSpace;
                }
            }

            _rotationAxis = rotationVector;
            // The pivot is turned into world space by adding the cube's current cell.
            _rotationPoint = rotationPoint + CurrentPosition.ToVector3();

            /* Make smooth camera rotation */
            Quaternion originalCamRotation = _cameraTransfrom.rotation;
            // The camera target is posed at the follower's pending target rotation, turned by the
            // camera angle, sampled, and then restored. Only _cameraFollow animates the real
            // camera, and consecutive moves build on the pending target instead of a half-finished
            // rotation.
            _cameraTransfrom.rotation = _cameraFollow.TargetRotation;
            _cameraTransfrom.RotateAround(_cameraContainerTransform.position, _rotationAxis, _rotationDistanceCamera);
            Quaternion newCamRot = _cameraTransfrom.rotation;
            _cameraTransfrom.rotation = originalCamRotation;

            // The camera is only told to turn when the cube actually rolls.
            if (_rotationDistanceCube != 0)
            {
                StartCoroutine(RotateToPosition());
                if (_rotationDistanceCamera != 0)
                {
                    _cameraFollow.SetRotation(newCamRot, -1.25f);
                }
            }

            // For Movable Cube
            if (this.tag == "MovableCube")
            {
                // Tells the level's block data that this block moved from its current cell to the
                // target.
                GameController.Instance._currentLevel.MoveBlock(CurrentPosition, target, this.gameObject);
            }

            // Resets the delay counter so the next move waits movementDelay seconds.
            currentMovementDelay = 0;
        }

        private void GetRidOfAttachedPlatform()
        {
            // GetComponentsInChildren also returns components on this object itself, so the check
            // below keeps the cube from destroying itself.
            var childBlockObjects = GetComponentsInChildren<BlockObject>();
            foreach (var block in childBlockObjects)
            {
                if (block.gameObject != this.gameObject)
                {
                    Destroy(block.gameObject);
                }   
            }
        }

        // Smoothly translates player to next position
        private IEnumerator RotateToPosition()
        {
            // Stays true for the whole roll, so Move rejects input until the roll ends.
            IsMoving = true;
            float totalRotation = 0f;
            while (totalRotation < _rotationDistanceCube)
            {
                // The last step is clamped to land exactly on the total. For example, with 10
                // degrees left, 360 degrees per second and 0.05 s, the step of 18 is cut to 10.
                var rotationThisFrame = Mathf.Min(_rotationDistanceCube - totalRotation, _moveSpeed * Time.deltaTime);
                _cubeTransform.RotateAround(_rotationPoint, _rotationAxis, rotationThisFrame);
                totalRotation += rotationThisFrame;
                yield return null;
            }
            AudioController.PlaySFX(AudioClipList.GetSFXClip(SFXEnum.CubeMovement), false, false);
            IsMoving = false;
            // Runs only after IsMoving is cleared, so any reaction to the landing cell starts from
            // an idle cube.
            CheckPositionState();
        }

        // Gets executed once per GameTimer tick
        private void UpdatePosition()
        {
            // Caches the cell on each GameTimer tick. CurrentPosition reads the transform directly
            // instead.
            currentPosition = new Grid3(transform.position);
        }

        // Gets executed when the player stops moving
        // Checks if the tile that the player landed on
        // Should give the player a bonus or kill them
        private void CheckPositionState()
        {
            // Only the Player-tagged cube reacts to surfaces, and only while it is not using a
            // terminal.
            if (tag == "Player" && !UsingTerminal)
            {
                Terminal terminal = null;
                CubeExit exit = null;
                foreach (var surface in GameController.GetSurfacesBorderingPosition(CurrentPosition))
                {
                    switch (surface.SurfaceType)
                    {
                        // Spikes reload the level at once and return, skipping any remaining
                        // surfaces and animations.
                        case SurfaceTypes.Spikes:
                            PlayerKilled();
                            return;
                        case SurfaceTypes.Terminal:
                            // The terminal and the exit are only remembered here and acted on
                            // after every bordering surface has been handled.
                            terminal = surface.WorldObject.GetComponent<Terminal>();
                            break;
                        case SurfaceTypes.CubeExit:
                            exit = surface.WorldObject.GetComponent<CubeExit>();
                            break;
                        // Each collectable kind makes the same call, handing over this object's
                        // PlayerCube.
                        case SurfaceTypes.CollectableLoop:
                            surface.WorldObject.GetComponent<Collectable>().PlayerGetsCollectable(GetComponent<PlayerCube>());
                            break;
                        case SurfaceTypes.CollectableMoveForward:
                            surface.WorldObject.GetComponent<Collectable>().PlayerGetsCollectable(GetComponent<PlayerCube>());
                            break;
                        case SurfaceTypes.CollectableRotateLeft:
                            surface.WorldObject.GetComponent<Collectable>().PlayerGetsCollectable(GetComponent<PlayerCube>());
                            break;
                        case SurfaceTypes.CollectableRotateRight:
                            surface.WorldObject.GetComponent<Collectable>().PlayerGetsCollectable(GetComponent<PlayerCube>());
                            break;
                        case SurfaceTypes.CollectableWhile:
                            surface.WorldObject.GetComponent<Collectable>().PlayerGetsCollectable(GetComponent<PlayerCube>());
                            break;
                        case SurfaceTypes.CollectableIf:
                            surface.WorldObject.GetComponent<Collectable>().PlayerGetsCollectable(GetComponent<PlayerCube>());
                            break;
                        case SurfaceTypes.CollectableFunction:
                            surface.WorldObject.GetComponent<Collectable>().PlayerGetsCollectable(GetComponent<PlayerCube>());
                            break;
                        default:
                            break;
                    }

                    if (surface.WorldObject)
                    {
                        var _animation = surface.WorldObject.GetComponent<AnimationHelper>();
                        if (_animation)
                        {
                            _animation.PlayAnimationByName("Close");
                        }
                    }
                }

                // An exit takes priority over a terminal when both border the landing cell.
                if (exit)
                {
                    exit.Activate(this);
                    return;
                }
                if (terminal)
                {
                    terminal.PlayerActivatesTerminal(GetComponent<PlayerCube>());
                    return;
                }
            }
        }


        public void FinishedLevelExit(CubeExit exit)
        {
            // Ends the level through GameController.
            GameController.EndLevel();
        }

        public Surface GetSurfaceUnderCurrentPosition()
        {
            Grid3 gridPosition = CurrentPosition;
            // The cell one step against the camera container's up vector, which is the cell under
            // the cube as the view sees it.
            Grid3 targetPosition = new Grid3(new Vector3(gridPosition.x, gridPosition.y, gridPosition.z) - _cameraContainerTransform.up);

            Block block = GameController.GetBlockAtPosition(targetPosition);
            Surface underPlayerSurface = new Surface(SurfaceTypes.Empty);

            // Only CubePlatform blocks give a surface. Any other block gives an Empty surface.
            if (block.BlockType == BlockTypes.CubePlatform)
            {
                Direction directionUnderPlayer = new Grid3(_cameraContainerTransform.up).ToDirection();
                underPlayerSurface = block.GetSurfaceInDirection(directionUnderPlayer);
            }

            return underPlayerSurface;
        }

        /* Get the current surface that the cube is on */
        public Surface GetSurfaceUnderCurrentPositionNew()
        {
            Grid3 gridPosition = CurrentPosition; /*the grid 3 position of the cube*/
                                                  /*Takes the position one step below the cube and converts it to Grid3 */
            Grid3 targetPosition = new Grid3(new Vector3(gridPosition.x, gridPosition.y, gridPosition.z) + (-1f * transform.up));

            // Unlike GetSurfaceUnderCurrentPosition, this uses the cube's own up vector and does
            // no block-type check.
            Block block = GameController.GetBlockAtPosition(targetPosition);
            Direction directionUnderPlayer = new Grid3(transform.up).ToDirection();
            return block.GetSurfaceInDirection(directionUnderPlayer);
        }

        // Rotates the camera by a set delta angle of rotation in degrees
        private IEnumerator CoroutineRotate(float targetAngleChange, float rotationSpeed)
        {
            // Turns the camera target about its local y axis by targetAngleChange degrees at
            // rotationSpeed degrees per second, and holds IsMoving for the duration. A target of 0
            // takes the else branch, whose loop never runs, so only the flag toggles.
            IsMoving = true;
            float currentAngleChange = 0f;
            float rotationThisFrame = 0f;
            // If we are rotating to the right get larger numbers
            if (targetAngleChange > 0f)
            {
                while (currentAngleChange < targetAngleChange)
                {
                    rotationThisFrame = rotationSpeed * Time.deltaTime;
                    /* If the next rotation were to make the angle change greater than the target angle change, 
                     * make it so it doesn't */
                    if ((currentAngleChange + rotationThisFrame) > targetAngleChange)
                    {
                        rotationThisFrame = targetAngleChange - currentAngleChange;
                    }
                    /* Rotates it on the y axis */
                    _cameraTransfrom.Rotate(new Vector3(0f, rotationThisFrame, 0f));
                    /* increases the angle change by the rotation this frame */
                    currentAngleChange += rotationThisFrame;
                    /* Waits until the next frame to begin second iteration of the while loop */
                    yield return null;
                }
            }
            else
            {
                while (currentAngleChange > targetAngleChange)
                {
                    // Negative steps while turning left. The clamp below stops the turn exactly at
                    // the target.
                    rotationThisFrame = -1f * (rotationSpeed * Time.deltaTime);
                    /* If the next rotation were to make the angle change greater than the target angle change, 
                     * make it so it doesn't */
                    if ((currentAngleChange + rotationThisFrame) < targetAngleChange)
                    {
                        rotationThisFrame = targetAngleChange - currentAngleChange;
                    }
                    /* Rotates it on the y axis */
                    _cameraTransfrom.Rotate(new Vector3(0f, rotationThisFrame, 0f));
                    /* increases the angle change by the rotation this frame */
                    currentAngleChange += rotationThisFrame;
                    /* Waits until the next frame to begin second iteration of the while loop */
                    yield return null;
                }
            }


            IsMoving = false;
        }

        // Set rotation of the player
        public void SetRotation(Direction forwardDirection, Direction upDirection)
        {
            // The overloads chain from Direction to vector to quaternion. All of them end up
            // setting the camera container's rotation, not the cube's.
            SetRotation(Grid3.DirectionToGrid3(forwardDirection).ToVector3(), Grid3.DirectionToGrid3(upDirection).ToVector3());
        }

        // Set rotation of the player
        public void SetRotation(Vector3 forwardDirection, Vector3 upDirection)
        {
            var rotation = Quaternion.LookRotation(forwardDirection, upDirection);
            SetRotation(rotation);
        }

        // Set rotation of the player
        public void SetRotation(Quaternion rotationToSet)
        {
            /* Sets the rotation of the game object */
            _cameraContainerTransform.rotation = rotationToSet;
        }

        /* Reloads the current level through the level loader when the player is killed */
        private void PlayerKilled()
        {
            // The reload coroutine runs on GameController, so it keeps going even if this cube is
            // disabled or destroyed during the load.
            GameController.Instance.StartCoroutine(LevelLoader.LoadLevel(GameController.Instance._currentLevel));
        }
    }
}
