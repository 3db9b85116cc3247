// Stand-in for the engine's input system (UnityEngine.InputSystem): an input action asset of maps
// and actions bound to keyboard keys, read as buttons (float) or as a 2D vector composite, with
// `triggered` true only in the frame the action was performed. The keyboard is the host's device.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public static class InputSystem
    {
        internal static readonly HashSet<string> pressed = new HashSet<string>();
        internal static readonly List<InputAction> actions = new List<InputAction>();

        /// <summary>The host's keyboard: a key name such as "w" or "enter" goes down or up.</summary>
        public static void SetKey(string key, bool down)
        {
            var before = actions.Select(a => a.Value()).ToArray();
            if (down) pressed.Add(key); else pressed.Remove(key);
            for (int i = 0; i < actions.Count; i++)
            {
                var now = actions[i].Value();
                if (now != before[i] && now != Vector2.zero) actions[i].performedThisFrame = true;
            }
        }

        internal static void EndFrame() { foreach (var a in actions) a.performedThisFrame = false; }

        internal static void Reset()
        {
            pressed.Clear();
            actions.Clear();
        }
    }

    public class InputActionAsset : ScriptableObject
    {
        [NonSerialized] public readonly List<InputActionMap> actionMaps = new List<InputActionMap>();

        /// <summary>
        /// A map-qualified name such as "Player/Move" finds nothing here, while Unity's FindAction
        /// also accepts the "map/action" form.
        /// </summary>
        public InputAction FindAction(string actionNameOrId) =>
            actionMaps.Select(m => m.FindAction(actionNameOrId)).FirstOrDefault(a => a != null);

        public InputActionMap FindActionMap(string nameOrId) => actionMaps.FirstOrDefault(m => m.name == nameOrId);
        public void Enable() { foreach (var m in actionMaps) m.Enable(); }
        public void Disable() { foreach (var m in actionMaps) m.Disable(); }
    }

    public sealed class InputActionMap
    {
        public readonly string name;
        readonly List<InputAction> actions = new List<InputAction>();
        public InputActionMap(string name) { this.name = name; }

        public InputAction AddAction(string name, string binding = null)
        {
            var action = new InputAction(name);
            if (binding != null) action.AddBinding(binding);
            actions.Add(action);
            return action;
        }

        public InputAction FindAction(string nameOrId) => actions.FirstOrDefault(a => a.name == nameOrId);
        public void Enable() { foreach (var a in actions) a.Enable(); }
        public void Disable() { foreach (var a in actions) a.Disable(); }
    }

    public sealed class InputAction
    {
        public readonly string name;
        readonly List<string> bindings = new List<string>();
        readonly Dictionary<string, string> composite = new Dictionary<string, string>();
        internal bool performedThisFrame;
        public bool enabled { get; private set; }

        public InputAction(string name)
        {
            this.name = name;
            InputSystem.actions.Add(this);
        }

        public bool triggered => enabled && performedThisFrame;
        public void Enable() => enabled = true;
        public void Disable() => enabled = false;
        public void AddBinding(string path) => bindings.Add(path);

        /// <summary>
        /// The composite name is ignored, so every composite reads as a 2D vector of up, down, left
        /// and right parts, unlike Unity, which builds the composite type that the name selects.
        /// </summary>
        public CompositeSyntax AddCompositeBinding(string composite) => new CompositeSyntax(this);

        public struct CompositeSyntax
        {
            readonly InputAction action;
            internal CompositeSyntax(InputAction action) { this.action = action; }
            public CompositeSyntax With(string part, string binding)
            {
                action.composite[part.ToLowerInvariant()] = binding;
                return this;
            }
        }

        static bool Down(string binding) => InputSystem.pressed.Contains(binding.Substring(binding.IndexOf('/') + 1));

        internal Vector2 Value()
        {
            if (composite.Count == 0) return new Vector2(bindings.Any(Down) ? 1 : 0, 0);
            float Part(string p) => composite.TryGetValue(p, out var b) && Down(b) ? 1 : 0;
            var v = new Vector2(Part("right") - Part("left"), Part("up") - Part("down"));
            return v.sqrMagnitude > 1 ? v * (1 / v.magnitude) : v;
        }

        public T ReadValue<T>() where T : struct
        {
            Vector2 v = enabled ? Value() : Vector2.zero;
            return typeof(T) == typeof(Vector2) ? (T)(object)v : (T)(object)v.x;
        }

        public struct CallbackContext
        {
            public InputAction action { get; internal set; }
            public T ReadValue<T>() where T : struct => action.ReadValue<T>();
        }
    }
}

// Named only in a using: the namespace needs a type to exist in the assembly.
namespace UnityEngine.InputSystem.LowLevel { internal static class Namespace { } }
