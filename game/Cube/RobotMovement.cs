/*
 * Preview marker for the robot's next step: it is placed where the robot would go and records in
 * movementType whether that step goes forward, down or up. Only Grid3.Forward is accepted; any
 * other direction throws.
 */
using UnityEngine;

namespace Cube
{
    public class RobotMovement : MonoBehaviour, IMoveable
    {

        public Grid3 CurrentPosition { get => new Grid3(transform.position); set => transform.position = value.ToVector3(); }
        public bool IsMoving { get => _isMoving; set { _isMoving = value; } }
        public Direction movementType;

        private bool _isMoving;

        void Start()
        {
            CurrentPosition = new Grid3(transform.position);
        }

        /// <summary>
        /// If the cell ahead is free and the cell beneath it, taken against transform.up, is also
        /// free, the marker drops into that lower cell and pitches 90 degrees (Down, going over an
        /// edge). If the cell ahead is free but the cell beneath it is not, the marker steps ahead
        /// (Forward). If a movable cube blocks the cell ahead, it still steps ahead, since the
        /// robot will push the cube. Otherwise it stays put and pitches -90 degrees to climb the
        /// blocking face (Up).
        /// </summary>
        public void Move(Grid3 moveDirection)
        {
            if (moveDirection == Grid3.Forward)
            {
                Grid3 _forwardSpace = new Grid3(new Vector3(CurrentPosition.x, CurrentPosition.y, CurrentPosition.z) + transform.forward);
                Block blockInForwardPosition = GameController.Instance._currentLevel.GetBlockAtPosition(_forwardSpace);

                if (GameController.Instance._currentLevel.IsPositionAvailableForMovement(_forwardSpace))
                {
                    Grid3 _belowSpace = new Grid3(new Vector3(_forwardSpace.x, _forwardSpace.y, _forwardSpace.z) + -1f * transform.up);
                    if (GameController.Instance._currentLevel.IsPositionAvailableForMovement(_belowSpace))
                    {
                        CurrentPosition = _belowSpace;
                        transform.Rotate(90f, 0f, 0f); //Discrete rotation down
                        movementType = Direction.Down;
                    }
                    else
                    {
                        CurrentPosition = _forwardSpace;
                        movementType = Direction.Forward;
                    }
                }
                else
                {
                    if (blockInForwardPosition.BlockType == BlockTypes.MovableCube)
                    {
                        CurrentPosition = _forwardSpace;
                        movementType = Direction.Forward;
                    }
                    else
                    {
                        transform.Rotate(-90f, 0f, 0f); //Discrete rotation up
                        movementType = Direction.Up;
                    }
                }
            }
            else
                throw new System.InvalidOperationException();
        }

        /// <summary>
        /// Same lookup as Robot.GetSurfaceUnderCurrentPosition, taken from the marker's own pose.
        /// </summary>
        public Surface GetSurfaceUnderCurrentPosition()
        {
            Grid3 _robotOccupiedPosition = CurrentPosition;
            Grid3 assumedBlockPosition = new Grid3(new Vector3(_robotOccupiedPosition.x, _robotOccupiedPosition.y, _robotOccupiedPosition.z) + -1f * transform.up);
            Block underneathBlock = GameController.GetBlockAtPosition(assumedBlockPosition);

            Direction direction = new Grid3(transform.up).ToDirection();

            return underneathBlock.GetSurfaceInDirection(direction);
        }
    }
}
