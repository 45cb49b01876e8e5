// Stand-in for the Unity engine's UI and event types (UnityEngine.UI, UnityEngine.Events) and for
// TextMesh Pro (TMPro), as far as the game's scripts call them. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
    }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);

        public void RemoveAllListeners() => listeners.Clear();

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray())
            {
                Engine.Guard(() => call());
            }
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => listeners.Add(call);

        public void RemoveAllListeners() => listeners.Clear();

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in listeners.ToArray())
            {
                Engine.Guard(() => call(arg0));
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite { get; set; }

        public Color color { get; set; } = Color.white;
    }

    public struct ColorBlock
    {
        public Color normalColor { get; set; }
    }

    public class Button : Behaviour
    {
        public UnityEvent onClick { get; set; } = new UnityEvent();

        public bool interactable { get; set; } = true;

        public ColorBlock colors { get; set; } = new ColorBlock { normalColor = Color.white };
    }

    public class Toggle : Behaviour
    {
        bool value;

        public UnityEvent<bool> onValueChanged { get; set; } = new UnityEvent<bool>();

        public bool isOn
        {
            get => value;
            set
            {
                if (this.value != value)
                {
                    this.value = value;
                    onValueChanged.Invoke(value);
                }
            }
        }
    }

    public class GridLayoutGroup : Behaviour
    {
        /// <summary>
        /// Starts at 0 and keeps any value in this stub; Unity's GridLayoutGroup starts at 2 and
        /// raises any value below 1 to 1.
        /// </summary>
        public int constraintCount { get; set; }
    }
}

namespace TMPro
{
    using UnityEngine;

    public enum FontStyles
    {
        Normal = 0,
        Bold = 1,
    }

    public class TMP_Text : Behaviour
    {
        public string text { get; set; } = "";

        public Color color { get; set; } = Color.white;

        public FontStyles fontStyle { get; set; }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TMP_InputField : Behaviour
    {
        public string text { get; set; } = "";
    }

    public class TMP_Dropdown : Behaviour
    {
        int selected;

        public class OptionData
        {
            public OptionData(string text)
            {
                this.text = text;
            }

            public string text { get; set; }
        }

        public List<OptionData> options { get; set; } = new List<OptionData>();

        public UnityEvent<int> onValueChanged { get; set; } = new UnityEvent<int>();

        /// <summary>
        /// Any int is stored here and onValueChanged fires only when it differs, whereas TextMesh
        /// Pro's dropdown first clamps the value to the range of its options.
        /// </summary>
        public int value
        {
            get => selected;
            set
            {
                if (selected != value)
                {
                    selected = value;
                    onValueChanged.Invoke(value);
                }
            }
        }
    }
}
