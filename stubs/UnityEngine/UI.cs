// Stand-in for the Unity engine: the UI components the scripts use (UnityEngine.UI).
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
    }

    public class Selectable : Component
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public class ButtonClickedEvent
        {
            readonly List<Action> listeners = new List<Action>();

            public void AddListener(Action call)
            {
                listeners.Add(call);
            }

            public void Invoke()
            {
                foreach (Action call in listeners.ToArray())
                    call();
            }
        }
    }

    public class InputField : Selectable
    {
        public string text = "";
    }

    public class Toggle : Selectable
    {
        /// <summary>
        /// Setting isOn here runs no listener; Unity's Toggle invokes onValueChanged.
        /// </summary>
        public bool isOn;
    }

    public class Image : Component
    {
        public Sprite sprite;
    }
}
