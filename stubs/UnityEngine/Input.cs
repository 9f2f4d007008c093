// Stand-in for Unity (the host engine): input, time and screen, as the host sets them each frame.
namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
    }

    public static class Input
    {
        public static Vector3 mousePosition { get { return Host.MousePosition; } }
        public static bool GetKey(KeyCode key) { return Host.Keys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return Host.Keys.Contains(key) && !Engine.keysPrev.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return !Host.Keys.Contains(key) && Engine.keysPrev.Contains(key); }
        public static bool GetMouseButton(int button) { return Engine.Button(Host.MouseButtons, button); }
        public static bool GetMouseButtonDown(int button) { return GetMouseButton(button) && !Engine.Button(Engine.mousePrev, button); }
        public static float GetAxis(string axisName) { return axisName == "Mouse ScrollWheel" ? Engine.scroll : 0; }
        public static int touchCount { get { return Host.Touches.Count; } }
        public static Touch[] touches { get { return Host.Touches.ToArray(); } }
    }

    public static class Time
    {
        public static float deltaTime { get { return Host.DeltaTime; } }
        public static float time { get { return Engine.time; } }
        public static int frameCount { get { return Engine.frame; } }
    }

    public static class Screen
    {
        public static int width { get { return Host.ScreenWidth; } }
        public static int height { get { return Host.ScreenHeight; } }
    }
}
