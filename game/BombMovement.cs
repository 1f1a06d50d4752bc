/*
 * Moves a bomb one grid cell along its own forward on the current level, and only when the target
 * cell is free and has a block beneath it relative to the bomb's up. Setting CurrentPosition also
 * places the transform. After each move attempt it checks the surface under the bomb, and a
 * BombArrow surface turns the bomb to the arrow's yaw minus 180 degrees. IsMoving makes a second
 * Move call return at once while one is in progress.
 */
using UnityEngine;

public class BombMovement: MonoBehaviour, IMoveable
{
	public bool IsMoving { get; set; }

	private Grid3 _currentPosition;
	public Grid3 CurrentPosition
	{
		get
		{
			return _currentPosition;
		}
		set
		{
			_currentPosition = value;
			// Grid coordinates map directly to world units, so the transform sits exactly on the
			// cell.
			transform.position = new Vector3(value.x, value.y, value.z);
		}
	}

	private void Start()
	{
		CurrentPosition = new Grid3(transform.position);
		// A yaw of 180 makes transform.forward point along world negative z, which is the
		// direction the first Move will try.
		transform.rotation = Quaternion.Euler(0, 180, 0);
	}

	public void Move(Grid3 moveDirection)
	{
		// stop movement if already in mid flight
		if (IsMoving)
		{
			return;
		}

		IsMoving = true;

		if (moveDirection == Grid3.Forward)
		{
			// find next position
			Grid3 nextPosition = new Grid3(new Vector3(CurrentPosition.x, CurrentPosition.y, CurrentPosition.z) + transform.forward);

			if (Cube.GameController.Instance._currentLevel.IsPositionAvailableForMovement(nextPosition))
			{
				// ensure the bomb is moving onto a surface
				Grid3 checkPosition = new Grid3(new Vector3(nextPosition.x, nextPosition.y, nextPosition.z) + (-1f * transform.up));
				Cube.Block checkBlock = Cube.GameController.Instance._currentLevel.GetBlockAtPosition(checkPosition);

				if (checkBlock != null)
				{
					// move to target position
					var currentLevel = Cube.GameController.Instance._currentLevel;
					currentLevel.MoveBlock(CurrentPosition, nextPosition, this.gameObject);
					CurrentPosition = nextPosition;
				}
			}
		}
        else
        {
			throw new System.InvalidOperationException("Bomb Can Only Move Forward");
        }

		// Runs even when the move was blocked, so a bomb already standing on an arrow is
		// realigned.
		CheckPositionState();

		IsMoving = false;
	}

	internal void CheckPositionState()
	{
		Cube.Surface currentSurface = GetSurfaceUnderCurrentPosition();
		switch(currentSurface.SurfaceType)
		{
			case SurfaceTypes.BombArrow:
				Debug.Log("Bomb On " + currentSurface.SurfaceType.ToString());
				Debug.Log("Euler: " + currentSurface.WorldObject.transform.rotation.eulerAngles.ToString());
				// Example: an arrow with yaw 90 gives the bomb yaw -90, which is 270, so the bomb
				// faces opposite to the arrow object's forward.
				transform.rotation = Quaternion.Euler(0, currentSurface.WorldObject.transform.rotation.eulerAngles.y - 180, 0);
				break;
		}
	}

	// -------------------------
	// Auxilliary methods
	// -------------------------
	public Cube.Surface GetSurfaceUnderCurrentPosition()
	{
		Grid3 bombPosition = CurrentPosition;
		Grid3 positionBelow = new Grid3(new Vector3(bombPosition.x, bombPosition.y, bombPosition.z) + (-1f * transform.up));

		Cube.Block currentBlock = Cube.GameController.GetBlockAtPosition(positionBelow);
		// The surface is looked up in the direction of the bomb's up, which is the face of the
		// block below that the bomb stands on.
		Direction currentDirection = new Grid3(transform.up).ToDirection();
		return currentBlock.GetSurfaceInDirection(currentDirection);
	}
}
