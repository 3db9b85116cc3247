// Stand-in for the game engine's UI and events (UnityEngine.UI, UnityEngine.Events, CanvasGroup):
// components that keep what the code sets on them, and events that call their listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class CanvasGroup : Component
    {
        public float alpha = 1;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        [NonSerialized] readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.Remove(call);
        public void Invoke() { foreach (var call in listeners.ToArray()) call(); }
    }
}

namespace UnityEngine.UI
{
    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public sealed class Button : Selectable
    {
        public Events.UnityEvent onClick = new Events.UnityEvent();
    }

    public sealed class Image : Behaviour
    {
        public Sprite sprite;
        public float fillAmount = 1;
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public sealed class Slider : Behaviour
    {
        public float value;
    }
}
