// Stand-in for Unity's UI package (UnityEngine.UI) and its UnityEngine.Rendering namespace: only the members that src/ and example/ call.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Button : Component
    {
        public ButtonClickedEvent onClick { get; private set; } = new ButtonClickedEvent();

        internal override Component Copy()
        {
            Button copy = (Button)base.Copy();
            copy.onClick = new ButtonClickedEvent();
            return copy;
        }

        public class ButtonClickedEvent
        {
            private readonly List<Action> calls = new List<Action>();

            public void AddListener(Action call)
            {
                calls.Add(call);
            }

            public void Invoke()
            {
                foreach (Action call in calls.ToArray())
                {
                    call();
                }
            }
        }
    }

    public class InputField : Component
    {
        public string text { get; set; } = "";
    }

    public class Image : Component
    {
        /// <summary>
        /// Starts as all zeros here, while Unity's Image starts white.
        /// </summary>
        public Color color { get; set; }
    }
}

namespace UnityEngine.Rendering
{
}
