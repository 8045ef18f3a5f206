// Stand-in for the Unity engine's UI package, which cannot run here: state-only graphics and
// controls. The start wires the controls' actions; its click, select, slide and toggle commands
// fire them.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Text : Graphic
    {
        public string text = "";
        public int fontSize;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public Font font;
    }

    public class Button : Behaviour
    {
        public Action onPointerEnter, onClick;
    }

    public class Toggle : Behaviour
    {
        public bool isOn;
        public Action<bool> onValueChanged;
    }

    public class Slider : Behaviour
    {
        public float value;
        public Action<float> onValueChanged;
    }

    public class Dropdown : Behaviour
    {
        public List<string> options = new List<string>();
        public int value;
        public Action<int> onValueChanged;
        internal string shown;

        public void ClearOptions() => options.Clear();

        public void AddOptions(List<string> newOptions) => options.AddRange(newOptions);

        public void RefreshShownValue() => shown = value < options.Count ? options[value] : "";
    }
}
