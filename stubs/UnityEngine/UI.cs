// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.Events): the values and the click event that the scripts use.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray()) call();
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
    }

    public class Button : Component
    {
        public UnityEvent onClick = new UnityEvent();

        internal override Component Copy()
        {
            Button copy = (Button)base.Copy();
            copy.onClick = new UnityEvent();  // listeners added at run time are not cloned
            return copy;
        }
    }

    public class Slider : Component
    {
        public float value;
        public float maxValue = 1f;
    }

    public class InputField : Component
    {
        public string text = "";
    }
}
