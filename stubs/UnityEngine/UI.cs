// Stand-in for the Unity engine's UI (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems):
// graphics keep their colour and content; a button runs the handlers bound in its view and those
// added by code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    /// <summary>Handlers bound in a view (a target and a method, with at most one argument), then those added by code.</summary>
    [Serializable]
    public class UnityEvent
    {
        internal List<PersistentCall> persistent = new List<PersistentCall>();
        [NonSerialized]
        List<UnityAction> listeners = new List<UnityAction>();

        internal class PersistentCall
        {
            public Object target;
            public string method;
            public object argument;
        }

        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }
        public void RemoveAllListeners() { listeners.Clear(); }

        public void Invoke()
        {
            // Each persistent handler and listener is called inside its own try, so an exception
            // is logged and the next handler still runs. Unity's UnityEvent.Invoke catches
            // nothing, so one throwing handler stops those after it.
            foreach (var call in persistent.ToArray())
            {
                if (!call.target) continue;
                var m = Scene.FindMethod(call.target.GetType(), call.method, call.argument == null ? 0 : 1);
                if (m == null)
                {
                    Debug.LogError("No method " + call.method + " on " + call.target.GetType().Name);
                    continue;
                }
                try
                {
                    object arg = call.argument == null ? null : Convert.ChangeType(call.argument, m.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture);
                    m.Invoke(call.target, call.argument == null ? null : new[] { arg });
                }
                catch (Exception e)
                {
                    Scene.Report(e);
                }
            }
            foreach (var l in listeners.ToArray())
            {
                try { l(); }
                catch (Exception e) { Scene.Report(e); }
            }
        }

        internal UnityEvent CloneWith(Func<Object, Object> remap)
        {
            var copy = (UnityEvent)Activator.CreateInstance(GetType());
            foreach (var p in persistent)
                copy.persistent.Add(new PersistentCall { target = remap(p.target), method = p.method, argument = p.argument });
            return copy;
        }
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>The game only imports this namespace.</summary>
    public class PointerEventData { }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1f;
    }

    public class Text : Graphic
    {
        public string text { get; set; } = string.Empty;
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
    }

    public class Selectable : Behaviour
    {
        public bool interactable { get; set; } = true;

        public bool IsInteractable()
        {
            return interactable && isActiveAndEnabled;
        }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class InputField : Selectable
    {
        public string text { get; set; } = string.Empty;
    }
}
