// Stand-in for Unity's input: the legacy Input class and the Input System (keyboard, gamepad, mouse, actions).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem;

namespace UnityEngine
{
    /// <summary>
    /// Only part of Unity's key set is here, with Unity's numbers, so a name outside it fails to
    /// parse.
    /// </summary>
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> before = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();

        internal static void BeginFrame()
        {
            down.Clear(); down.UnionWith(held.Except(before));
            up.Clear(); up.UnionWith(before.Except(held));
            before.Clear(); before.UnionWith(held);
            Gamepad.current.Latch();
            Mouse.current.Latch();
            InputAction.Update();
        }

        internal static void Reset()
        {
            held.Clear(); before.Clear(); down.Clear(); up.Clear();
            Gamepad.current = new Gamepad();
            Mouse.current = new Mouse();
            InputAction.all.Clear();
        }

        internal static bool IsDown(KeyCode key) => down.Contains(key);

        /// <summary>
        /// Names are matched to enum members with spaces dropped, so "left shift" works, but
        /// Unity's names "up" and "1" do not give the same key here.
        /// </summary>
        static KeyCode Parse(string name) =>
            Enum.TryParse(name.Replace(" ", ""), true, out KeyCode key) ? key : throw new ArgumentException("Input Key named: " + name + " is unknown");

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        public static bool GetKey(string name) => GetKey(Parse(name));
        public static bool GetKeyDown(string name) => GetKeyDown(Parse(name));
        public static bool GetKeyUp(string name) => GetKeyUp(Parse(name));
        public static bool anyKey => held.Count > 0;

        /// <summary>
        /// Axes here jump straight to -1, 0 or 1 from held keys, unlike Unity's default Horizontal
        /// and Vertical, which ramp by sensitivity and gravity; any other axis name throws.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            switch (axisName)
            {
                case "Horizontal": return Axis(KeyCode.D, KeyCode.RightArrow) - Axis(KeyCode.A, KeyCode.LeftArrow);
                case "Vertical": return Axis(KeyCode.W, KeyCode.UpArrow) - Axis(KeyCode.S, KeyCode.DownArrow);
                default: throw new ArgumentException("Input Axis " + axisName + " is not setup.");
            }
        }

        static float Axis(KeyCode a, KeyCode b) => held.Contains(a) || held.Contains(b) ? 1f : 0f;
    }
}

namespace UnityEngine.InputSystem
{
    public abstract class InputControl
    {
        internal abstract object Value { get; }
    }

    public class ButtonControl : InputControl
    {
        internal float value, now, last;
        internal void Latch() { last = now; now = value; }
        public virtual bool isPressed => now >= 0.5f;
        public virtual bool wasPressedThisFrame => isPressed && last < 0.5f;
        internal override object Value => isPressed ? 1f : 0f;
    }

    public class KeyControl : ButtonControl
    {
        readonly KeyCode key;
        internal KeyControl(KeyCode key) { this.key = key; }
        public override bool isPressed => Input.GetKey(key);
        public override bool wasPressedThisFrame => Input.IsDown(key);
    }

    public class Vector2Control : InputControl
    {
        internal Vector2 value;
        internal override object Value => value;
    }

    public class Keyboard
    {
        public static Keyboard current { get; } = new Keyboard();
        public KeyControl this[KeyCode key] => new KeyControl(key);
        public KeyControl eKey => this[KeyCode.E];
    }

    public class Gamepad
    {
        /// <summary>
        /// A gamepad always exists here, and Reset puts in a fresh one, whereas the Input System
        /// gives a null current gamepad when none is connected.
        /// </summary>
        public static Gamepad current { get; internal set; } = new Gamepad();
        public Vector2Control leftStick { get; } = new Vector2Control();
        public Vector2Control rightStick { get; } = new Vector2Control();
        public ButtonControl buttonEast { get; } = new ButtonControl();
        public ButtonControl buttonNorth { get; } = new ButtonControl();
        internal void Latch()
        {
            foreach (ButtonControl b in new[] { buttonEast, buttonNorth }) b.Latch();
        }
    }

    public class Mouse
    {
        public static Mouse current { get; internal set; } = new Mouse();
        /// <summary>Movement since the last frame: a value the host sets counts for the next frame only.</summary>
        public Vector2Control delta { get; } = new Vector2Control();
        internal Vector2 pending;
        internal void Latch()
        {
            delta.value = pending;
            pending = Vector2.zero;
        }
    }

    public enum InputActionType { Value, Button }

    public class InputAction
    {
        internal static readonly List<InputAction> all = new List<InputAction>();
        readonly List<Func<object>> bindings = new List<Func<object>>();
        object state;
        public string name { get; }
        public InputActionType type { get; }
        public bool enabled { get; private set; }
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public InputAction(string name = null, InputActionType type = InputActionType.Value, string binding = null)
        {
            this.name = name;
            this.type = type;
            if (binding != null) AddBinding(binding);
            all.Add(this);
        }

        public InputAction AddBinding(string path)
        {
            InputControl control = Resolve(path);
            bindings.Add(() => control.Value);
            return this;
        }

        public CompositeSyntax AddCompositeBinding(string composite)
        {
            var parts = new Dictionary<string, ButtonControl>();
            // Diagonals are not normalized here: with Up and Right held the value is (1, 1), about
            // 1.41 long, unlike the Input System's 2DVector, which by default scales digital input
            // to length 1; the composite name is ignored.
            bindings.Add(() => new Vector2(Part(parts, "Right") - Part(parts, "Left"), Part(parts, "Up") - Part(parts, "Down")));
            return new CompositeSyntax(parts);
        }

        static float Part(Dictionary<string, ButtonControl> parts, string name) => parts.TryGetValue(name, out ButtonControl b) && b.isPressed ? 1f : 0f;

        public struct CompositeSyntax
        {
            readonly Dictionary<string, ButtonControl> parts;
            internal CompositeSyntax(Dictionary<string, ButtonControl> parts) { this.parts = parts; }
            public CompositeSyntax With(string name, string binding)
            {
                parts[name] = (ButtonControl)Resolve(binding);
                return this;
            }
        }

        // Paths in the Input System's form: "<Keyboard>/w", "<Gamepad>/leftStick", "<Mouse>/delta".
        static InputControl Resolve(string path)
        {
            string[] p = path.Split('/');
            switch (p[0])
            {
                case "<Keyboard>": return new KeyControl((KeyCode)Enum.Parse(typeof(KeyCode), p[1], true));
                // Every mouse path reads the delta, and every path not for keyboard or mouse reads
                // the Gamepad property of that name, so "<Mouse>/leftButton" gives the delta here,
                // unlike the Input System.
                case "<Mouse>": return new MouseDelta();
                default: return new GamepadControl(p[1]);
            }
        }

        // Looked up on each read, so a gamepad the host replaces is still followed.
        sealed class GamepadControl : InputControl
        {
            readonly string control;
            internal GamepadControl(string control) { this.control = control; }
            internal override object Value => ((InputControl)typeof(Gamepad).GetProperty(control).GetValue(Gamepad.current)).Value;
        }

        sealed class MouseDelta : InputControl
        {
            internal override object Value => Mouse.current.delta.value;
        }

        object Current()
        {
            object best = null;
            float bestSize = 0;
            foreach (Func<object> binding in bindings)
            {
                object v = binding();
                float size = v is Vector2 v2 ? v2.magnitude : Math.Abs((float)v);
                if (best == null || size > bestSize) { best = v; bestSize = size; }
            }
            return best;
        }

        static bool Actuated(object v) => v is Vector2 v2 ? v2.magnitude > 0 : v is float f && (f >= 0.5f);

        internal static void Update()
        {
            foreach (InputAction action in all.ToList())
            {
                if (!action.enabled) continue;
                object now = action.Current();
                bool was = action.state != null && Actuated(action.state), isOn = now != null && Actuated(now);
                bool changed = !Equals(now, action.state);
                action.state = now;
                if (isOn && (!was || changed && action.type != InputActionType.Button)) action.performed?.Invoke(new CallbackContext(now, action));
                if (!isOn && was) action.canceled?.Invoke(new CallbackContext(now, action));
            }
        }

        public void Enable() => enabled = true;
        public void Disable()
        {
            if (enabled && state != null && Actuated(state)) canceled?.Invoke(new CallbackContext(null, this));
            enabled = false;
            state = null;
        }

        public TValue ReadValue<TValue>() where TValue : struct => enabled && Current() is TValue v ? v : default;

        public struct CallbackContext
        {
            readonly object value;
            /// <summary>For the host: a context carrying a value, as a PlayerInput component would pass it.</summary>
            public CallbackContext(object value, InputAction action = null) { this.value = value; this.action = action; }
            public InputAction action { get; }
            public TValue ReadValue<TValue>() where TValue : struct => value is TValue v ? v : default;
            public bool ReadValueAsButton() => value is float f ? f >= 0.5f : value is bool b && b;
        }
    }

    public class InputActionMap
    {
        readonly List<InputAction> actions = new List<InputAction>();
        public InputActionMap(string name) { this.name = name; }
        public string name { get; }
        public InputAction AddAction(string name, InputActionType type = InputActionType.Value, string binding = null)
        {
            var action = new InputAction(name, type, binding);
            actions.Add(action);
            return action;
        }
        public void Enable() => actions.ForEach(a => a.Enable());
        public void Disable() => actions.ForEach(a => a.Disable());
    }
}
