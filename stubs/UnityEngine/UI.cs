// Stand-in for Unity's UI and event components (not rebuilt): they hold the values that src/ sets
// and reads; nothing is drawn.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
        public Color32 color;
        public int fontSize;
    }

    public class Image : Behaviour
    {
        public enum Type { Simple, Filled }

        public Sprite sprite;
        public Type type;
        public float fillAmount = 1;
    }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent
        {
            private readonly List<UnityAction> listeners = new List<UnityAction>();

            public void AddListener(UnityAction call)
            {
                listeners.Add(call);
            }

            public void Invoke()
            {
                foreach (UnityAction call in listeners.ToArray()) call();
            }
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        internal override Component Clone()
        {
            Button copy = (Button)base.Clone();
            copy.onClick = new ButtonClickedEvent();
            return copy;
        }
    }

    public class Slider : Behaviour
    {
        /// <summary>
        /// A plain field here, with no clamping to the slider's range and no change event, unlike
        /// Unity's Slider.
        /// </summary>
        public float value;
    }

    public class GridLayoutGroup : Behaviour
    {
        public Vector2 cellSize;
    }
}
