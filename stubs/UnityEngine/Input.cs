// Stands in for the Unity engine's input, 2D physics queries and UI event system (UnityEngine; the
// engine and the device are not rebuilt). The host sets the fingers, keys and mouse; there are no
// colliders and no UI raycaster, so nothing is hit and the pointer is never over UI.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode { Q, LeftArrow, RightArrow, UpArrow, DownArrow }

    public struct Touch
    {
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        private static Vector3 mouse;

        public static Touch[] touches { get; private set; } = new Touch[0];

        public static int touchCount => touches.Length;

        public static Touch GetTouch(int index) => touches[index];

        public static bool GetKey(KeyCode key) => keys.Contains(key);

        /// <summary>A touching finger also counts as the mouse, as on a phone.</summary>
        public static bool GetMouseButton(int button) => touches.Length > 0;

        public static Vector3 mousePosition => touches.Length > 0 ? touches[0].position : mouse;

        public static void SetKey(KeyCode key, bool down)
        {
            if (down) keys.Add(key);
            else keys.Remove(key);
        }

        public static void SetMouse(Vector2 position) => mouse = position;

        /// <summary>Puts fingers at these screen points: a new finger begins, a held one moves or stays.</summary>
        public static void SetTouches(params Vector2[] points)
        {
            var old = touches;
            touches = points.Select((p, i) => i < old.Length
                ? new Touch { position = p, deltaPosition = p - old[i].position, phase = p == old[i].position ? TouchPhase.Stationary : TouchPhase.Moved }
                : new Touch { position = p, phase = TouchPhase.Began }).ToArray();
        }

        /// <summary>Ends every touch; the fingers are gone after the next frame.</summary>
        public static void Lift() => touches = touches.Select(t => new Touch { position = t.position, phase = TouchPhase.Ended }).ToArray();

        internal static void NextFrame() => touches = touches.Where(t => t.phase != TouchPhase.Ended)
            .Select(t => new Touch { position = t.position, phase = TouchPhase.Stationary }).ToArray();

        internal static void Clear()
        {
            keys.Clear();
            mouse = Vector3.zero;
            touches = new Touch[0];
        }
    }

    public struct Ray { }

    public struct RaycastHit { }

    public struct RaycastHit2D { }

    public static class LayerMask
    {
        public static int NameToLayer(string layerName) => 0;
    }

    public static class Physics2D
    {
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance, int layerMask) => new RaycastHit2D[0];
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem
    {
        public static EventSystem current { get; } = new EventSystem();

        public bool IsPointerOverGameObject() => false;
    }
}
