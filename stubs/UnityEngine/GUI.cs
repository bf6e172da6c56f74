// Stand-in for the Unity engine: immediate-mode GUI controls, clicked with the left button, recorded for the host.
using System.Globalization;

namespace UnityEngine
{
    public class GUIStyle { }

    public class GUISkin : Object
    {
        public GUIStyle button = new GUIStyle();
    }

    public class Texture2D : Object
    {
        public int width, height;

        public Texture2D(int inWidth, int inHeight)
        {
            width = inWidth;
            height = inHeight;
        }
    }

    public class Event
    {
        /// <summary>GUI coordinates: origin at the top left.</summary>
        public Vector2 mousePosition;

        public static Event current
        {
            get { return new Event { mousePosition = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y) }; }
        }
    }

    /// <summary>
    /// Rects are in GUI coordinates. Each control records its kind, the mouse position that clicks
    /// it (bottom-left origin) and its text or value.
    /// </summary>
    public static class GUI
    {
        public static int depth;
        public static GUISkin skin;
        static Rect focus;
        static bool has_focus;

        internal static void BeginFrame()
        {
            if (Input.GetMouseButtonDown(0))
                has_focus = false;
        }

        static bool Pressed(Rect inRect)
        {
            return Input.GetMouseButtonDown(0) && inRect.Contains(Event.current.mousePosition);
        }

        static void Show(string inKind, Rect inRect, object inValue)
        {
            Engine.mShown.Add(string.Format(CultureInfo.InvariantCulture, "{0} {1:0} {2:0} {3}", inKind, inRect.x + inRect.width / 2, Screen.height - (inRect.y + inRect.height / 2), inValue));
        }

        public static bool Button(Rect inRect, string inText)
        {
            Show("Button", inRect, inText);
            return Pressed(inRect);
        }

        public static bool Button(Rect inRect, Texture2D inImage, GUIStyle inStyle)
        {
            Show("Button", inRect, inImage.name);
            return Pressed(inRect);
        }

        public static bool Toggle(Rect inRect, bool inValue, string inText)
        {
            if (Pressed(inRect))
                inValue = !inValue;
            Show("Toggle", inRect, inValue);
            return inValue;
        }

        public static void Label(Rect inRect, string inText)
        {
            Show("Label", inRect, inText);
        }

        /// <summary>
        /// Takes the value under the cursor while the left button is down inside it.
        /// </summary>
        public static float HorizontalSlider(Rect inRect, float inValue, float inLeft, float inRight)
        {
            Vector2 mouse = Event.current.mousePosition;
            if (Input.GetMouseButton(0) && inRect.Contains(mouse))
                inValue = Mathf.Lerp(inLeft, inRight, (mouse.x - inRect.x) / inRect.width);
            Show("Slider", inRect, inValue);
            return inValue;
        }

        /// <summary>
        /// A press inside takes the keyboard focus; the focused field takes the frame's typed text.
        /// </summary>
        public static string TextField(Rect inRect, string inText)
        {
            if (Pressed(inRect))
            {
                focus = inRect;
                has_focus = true;
            }
            if (has_focus && focus.Equals(inRect))
            {
                foreach (char typed in Input.inputString)
                {
                    if (typed != '\b')
                        inText += typed;
                    else if (inText.Length > 0)
                        inText = inText.Substring(0, inText.Length - 1);
                }
            }
            Show("TextField", inRect, inText);
            return inText;
        }
    }
}
