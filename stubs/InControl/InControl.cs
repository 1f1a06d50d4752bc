// Stand-in for the InControl input library: one stand-in device, player actions bound to keys (read from
// UnityEngine.Input) and to device controls, binding sources and touch-control types.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace InControl
{
    /// <summary>
    /// Key holds only the letters, the arrows and a few other keys in this stub, while InControl's
    /// Key enum covers the whole keyboard, modifiers included.
    /// </summary>
    public enum Key
    {
        None, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, LeftArrow, RightArrow, Escape, Return, Space, Tab, Backspace
    }

    public enum InputControlType
    {
        None = 0,
        LeftStickUp = 1, LeftStickDown, LeftStickLeft, LeftStickRight,
        DPadUp = 11, DPadDown, DPadLeft, DPadRight,
        Action1 = 19, Action2, Action3, Action4
    }

    public enum BindingSourceRejectionType { None, DuplicateBindingOnAction, DuplicateBindingOnActionSet }

    // A control's value is committed once a frame (InputManager.Update); a value pressed and released between two
    // frames still shows as pressed for one frame.
    public class OneAxisInputControl
    {
        float _raw, _latched, _value, _lastValue;

        public float Value => _value;
        public float LastValue => _lastValue;
        public bool IsPressed => _value != 0f;
        public bool LastState => _lastValue != 0f;
        public bool WasPressed => IsPressed && !LastState;
        public bool WasReleased => !IsPressed && LastState;

        public void UpdateWithValue(float value, ulong updateTick, float deltaTime)
        {
            _raw = value;
            if (value != 0f) _latched = value;
        }

        public void ClearInputState() => _raw = _latched = _value = _lastValue = 0f;

        internal void Commit()
        {
            _lastValue = _value;
            _value = _latched != 0f ? _latched : _raw;
            _latched = 0f;
        }

        public static implicit operator bool(OneAxisInputControl control) => control.IsPressed;
    }

    public class InputControl : OneAxisInputControl
    {
        public static readonly InputControl Null = new InputControl(InputControlType.None);
        public InputControlType Target { get; }
        public InputControl(InputControlType target) { Target = target; }
    }

    public class TwoAxisInputControl
    {
        readonly Func<float> _x, _y;
        internal TwoAxisInputControl(Func<float> x, Func<float> y) { _x = x; _y = y; }
        public float X => _x();
        public float Y => _y();
        public Vector2 Value => new Vector2(X, Y);
        public bool IsPressed => X != 0f || Y != 0f;
        public static implicit operator bool(TwoAxisInputControl control) => control.IsPressed;
    }

    public class InputDevice
    {
        readonly Dictionary<InputControlType, InputControl> _controls = new Dictionary<InputControlType, InputControl>();

        public string Name { get; }
        public TwoAxisInputControl LeftStick { get; }
        public TwoAxisInputControl DPad { get; }
        public TwoAxisInputControl Direction { get; }

        public InputDevice(string name)
        {
            Name = name;
            foreach (InputControlType t in Enum.GetValues(typeof(InputControlType)))
                if (t != InputControlType.None) _controls[t] = new InputControl(t);
            LeftStick = Axes(InputControlType.LeftStickLeft, InputControlType.LeftStickRight, InputControlType.LeftStickDown, InputControlType.LeftStickUp);
            DPad = Axes(InputControlType.DPadLeft, InputControlType.DPadRight, InputControlType.DPadDown, InputControlType.DPadUp);
            Direction = new TwoAxisInputControl(() => Larger(LeftStick.X, DPad.X), () => Larger(LeftStick.Y, DPad.Y));
        }

        TwoAxisInputControl Axes(InputControlType nx, InputControlType px, InputControlType ny, InputControlType py)
            => new TwoAxisInputControl(() => GetControl(px).Value - GetControl(nx).Value, () => GetControl(py).Value - GetControl(ny).Value);

        static float Larger(float a, float b) => Math.Abs(a) >= Math.Abs(b) ? a : b;

        public InputControl GetControl(InputControlType type) => _controls.TryGetValue(type, out var c) ? c : InputControl.Null;
        public InputControl Action1 => GetControl(InputControlType.Action1);
        public InputControl Action2 => GetControl(InputControlType.Action2);
        public InputControl Action3 => GetControl(InputControlType.Action3);
        public InputControl Action4 => GetControl(InputControlType.Action4);

        internal void Commit() { foreach (InputControl c in _controls.Values) c.Commit(); }
    }

    public static class InputManager
    {
        public static InputDevice ActiveDevice { get; } = new InputDevice("Stand-in device");
        public static ulong CurrentTick { get; private set; }

        internal static void Update()
        {
            CurrentTick++;
            ActiveDevice.Commit();
        }
    }

    // The touch controls write into the same stand-in device the game reads.
    public static class TouchManager
    {
        public static InputDevice Device => InputManager.ActiveDevice;
    }

    public class TouchControl : MonoBehaviour
    {
        public enum ButtonTarget
        {
            None = 0,
            Action1 = InputControlType.Action1, Action2 = InputControlType.Action2,
            Action3 = InputControlType.Action3, Action4 = InputControlType.Action4
        }
    }

    /// <summary>
    /// TouchStickControl has no behaviour in this stub, while InControl's turns a touch drag into
    /// stick input on the touch device.
    /// </summary>
    public class TouchStickControl : TouchControl
    {
    }

    public abstract class BindingSource : IEquatable<BindingSource>
    {
        public abstract string Name { get; }
        public abstract string DeviceName { get; }
        internal abstract bool IsPressed { get; }
        internal abstract bool LastState { get; }
        public abstract bool Equals(BindingSource other);
        public override bool Equals(object other) => Equals(other as BindingSource);
        public override int GetHashCode() => Name.GetHashCode();
        public static bool operator ==(BindingSource a, BindingSource b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(BindingSource a, BindingSource b) => !(a == b);
    }

    public class KeyBindingSource : BindingSource
    {
        public Key[] Control { get; }
        public KeyBindingSource(params Key[] keys) { Control = keys; }

        public override string Name => string.Join(" + ", Control);
        public override string DeviceName => "Keyboard";
        internal override bool IsPressed => Control.Length > 0 && Control.All(k => Input.GetKey(Code(k)));
        internal override bool LastState => Control.Length > 0 && Control.All(k => Input.GetKey(Code(k)) && !Input.GetKeyDown(Code(k)) || Input.GetKeyUp(Code(k)));
        public override bool Equals(BindingSource other) => other is KeyBindingSource k && k.Control.SequenceEqual(Control);

        static KeyCode Code(Key key) => Enum.TryParse(key.ToString(), out KeyCode code) ? code : KeyCode.None;
    }

    public class DeviceBindingSource : BindingSource
    {
        public InputControlType Control { get; }
        public DeviceBindingSource(InputControlType control) { Control = control; }

        public override string Name => Control.ToString();
        public override string DeviceName => InputManager.ActiveDevice.Name;
        internal override bool IsPressed => InputManager.ActiveDevice.GetControl(Control).IsPressed;
        internal override bool LastState => InputManager.ActiveDevice.GetControl(Control).LastState;
        public override bool Equals(BindingSource other) => other is DeviceBindingSource d && d.Control == Control;
    }

    /// <summary>
    /// Nothing in this stub reads these options, since no action ever listens for a new binding.
    /// InControl applies them while an action listens.
    /// </summary>
    public class BindingListenOptions
    {
        public bool IncludeUnknownControllers;
        public uint MaxAllowedBindings;
        public bool UnsetDuplicateBindingsOnSet;
        public Func<PlayerAction, BindingSource, bool> OnBindingFound;
        public Action<PlayerAction, BindingSource> OnBindingAdded;
        public Action<PlayerAction, BindingSource, BindingSourceRejectionType> OnBindingRejected;
    }

    // Pressed while any binding is: its keys held this frame (UnityEngine.Input) or its device control pressed.
    public class PlayerAction
    {
        readonly List<BindingSource> _bindings = new List<BindingSource>();

        public string Name { get; }
        public PlayerActionSet Owner { get; }
        public PlayerAction(string name, PlayerActionSet owner) { Name = name; Owner = owner; }

        public void AddDefaultBinding(params Key[] keys) => AddDefaultBinding(new KeyBindingSource(keys));
        public void AddDefaultBinding(InputControlType control) => AddDefaultBinding(new DeviceBindingSource(control));
        public void AddDefaultBinding(BindingSource binding) { if (!_bindings.Contains(binding)) _bindings.Add(binding); }
        /// <summary>
        /// Does nothing in this stub because no listening can start here, while InControl's ends a
        /// binding-listen session.
        /// </summary>
        public void StopListeningForBinding() { }

        public bool IsPressed => _bindings.Exists(b => b.IsPressed);
        public bool LastState => _bindings.Exists(b => b.LastState);
        public bool WasPressed => IsPressed && !LastState;
        public bool WasReleased => !IsPressed && LastState;
        /// <summary>
        /// Value is only 1 or 0 in this stub. InControl reports the analog value read from the
        /// action's bindings.
        /// </summary>
        public float Value => IsPressed ? 1f : 0f;

        public static implicit operator bool(PlayerAction action) => action.IsPressed;
    }

    public class PlayerTwoAxisAction
    {
        readonly PlayerAction _negativeX, _positiveX, _negativeY, _positiveY;

        internal PlayerTwoAxisAction(PlayerAction negativeX, PlayerAction positiveX, PlayerAction negativeY, PlayerAction positiveY)
        {
            _negativeX = negativeX; _positiveX = positiveX; _negativeY = negativeY; _positiveY = positiveY;
        }

        public float X => _positiveX.Value - _negativeX.Value;
        public float Y => _positiveY.Value - _negativeY.Value;
        public Vector2 Value => new Vector2(X, Y);
        public bool IsPressed => X != 0f || Y != 0f;
        public static implicit operator bool(PlayerTwoAxisAction action) => action.IsPressed;
    }

    public abstract class PlayerActionSet
    {
        public BindingListenOptions ListenOptions = new BindingListenOptions();

        protected PlayerAction CreatePlayerAction(string name)
        {
            return new PlayerAction(name, this);
        }

        protected PlayerTwoAxisAction CreateTwoAxisPlayerAction(PlayerAction negativeX, PlayerAction positiveX, PlayerAction negativeY, PlayerAction positiveY)
            => new PlayerTwoAxisAction(negativeX, positiveX, negativeY, positiveY);

        /// <summary>The stand-in's actions read the keys when asked and no list holds the set, so there is nothing to take out.</summary>
        public void Destroy() { }
    }
}
