/*
 * Builds an InControl action set with keyboard and gamepad defaults, and turns its two-axis
 * movement into grid moves. InputControls creates the set when enabled and destroys it when
 * disabled. Each frame it forwards directions to the IMoveable that CubeMovement registers through
 * Init in its Awake. Input is ignored while the game is paused or before Init has run.
 */
using InControl;
using UnityEngine;

namespace Cube
{
    public class CubePlayerActions : PlayerActionSet
    {
        public PlayerAction TurnLeft;
        public PlayerAction TurnRight;
        public PlayerAction Zoom;

        
        public PlayerAction Left;
        public PlayerAction Right;
        public PlayerAction Forward;
        public PlayerAction Backward;
        public PlayerTwoAxisAction Move;

        public CubePlayerActions()
        {
            TurnLeft = CreatePlayerAction( "Turn Left" );
            TurnRight = CreatePlayerAction( "Turn Right" );
            Left = CreatePlayerAction( "Move Left" );
            Right = CreatePlayerAction( "Move Right" );
            Forward = CreatePlayerAction( "Move Forward" );
            Backward = CreatePlayerAction( "Move Back" );

            // Left and Right drive X from negative to positive, and Backward and Forward drive Y,
            // so Move.X and Move.Y carry the sign of the pressed direction.
            Move = CreateTwoAxisPlayerAction( Left, Right, Backward, Forward );
        }


        public static CubePlayerActions CreateWithDefaultBindings()
        {
            var playerActions = new CubePlayerActions();
            
            // Turns map to Q and E and the first two action buttons. Movement maps to the arrow
            // keys, WASD and the left stick.
            playerActions.TurnLeft.AddDefaultBinding( Key.Q );
            playerActions.TurnLeft.AddDefaultBinding( InputControlType.Action1 );
            playerActions.TurnRight.AddDefaultBinding( Key.E );
            playerActions.TurnRight.AddDefaultBinding( InputControlType.Action2 );
            
            playerActions.Forward.AddDefaultBinding( Key.UpArrow );
            playerActions.Backward.AddDefaultBinding( Key.DownArrow );
            playerActions.Left.AddDefaultBinding( Key.LeftArrow );
            playerActions.Right.AddDefaultBinding( Key.RightArrow );

            playerActions.Forward.AddDefaultBinding( Key.W );
            playerActions.Backward.AddDefaultBinding( Key.S );
            playerActions.Left.AddDefaultBinding( Key.A );
            playerActions.Right.AddDefaultBinding( Key.D );

            playerActions.Left.AddDefaultBinding( InputControlType.LeftStickLeft );
            playerActions.Right.AddDefaultBinding( InputControlType.LeftStickRight );
            playerActions.Forward.AddDefaultBinding( InputControlType.LeftStickUp );
            playerActions.Backward.AddDefaultBinding( InputControlType.LeftStickDown );
        
            playerActions.ListenOptions.IncludeUnknownControllers = true;
            // When rebinding, each action keeps at most four bindings, and a new binding removes
            // the same binding from other actions.
            playerActions.ListenOptions.MaxAllowedBindings = 4;
            playerActions.ListenOptions.UnsetDuplicateBindingsOnSet = true;
        
            playerActions.ListenOptions.OnBindingFound = ( action, binding ) => {
                
                // Pressing Escape while listening cancels the rebind, and Escape itself is never
                // accepted as a binding.
                if (binding == new KeyBindingSource( Key.Escape ) )
                {
                    action.StopListeningForBinding();
                    return false;
                }
        
                return true;
            };
        
            playerActions.ListenOptions.OnBindingAdded += ( action, binding ) => {
                Debug.Log( "Binding added... " + binding.DeviceName + ": " + binding.Name );
            };
        
            playerActions.ListenOptions.OnBindingRejected += ( action, binding, reason ) => {
                Debug.Log( "Binding rejected... " + reason );
            };

            return playerActions;
        }
    }
    public class InputControls : MonoBehaviour
    {
        private IMoveable _moveable;


        CubePlayerActions playerActions;

        private void OnEnable() {
            // Actions are recreated on every enable and destroyed on every disable, so the set
            // never outlives the component.
            playerActions = CubePlayerActions.CreateWithDefaultBindings();
        }

        private void OnDisable() {
            playerActions.Destroy();
        }

        public void Init(CubeMovement moveable)
        {
            _moveable = moveable;
        }

        private void Update()
        {
            if (GameController.Instance.IsPaused)
            {
                return;
            }
            if(_moveable == null)
            {
                return;
            }
            var inputDevice = InputManager.ActiveDevice;


            // X and Y are checked independently, so a diagonal can call Move twice in one frame.
            // Move's IsMoving and delay gates usually reject the second call.
            if (playerActions.Move.IsPressed)
            {
                if (playerActions.Move.X > 0)
                {
                    _moveable.Move(Grid3.Right);
                }
                else if (playerActions.Move.X < 0)
                {
                    _moveable.Move(Grid3.Left);
                }

                if (playerActions.Move.Y > 0)
                {
                    _moveable.Move(Grid3.Forward);
                }
                else if (inputDevice.Direction.Y < 0 || playerActions.Move.Y<0)
                {
                    _moveable.Move(Grid3.Backward);
                }
            }
        }
	}
}
