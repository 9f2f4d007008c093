// Stand-in for Unity (the host engine): input, time and screen, as the host sets them each frame.
namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27, Space = 32,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow
    }

    public struct Touch
    {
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
        /// <summary>
        /// Any axis but Mouse ScrollWheel reads 0 here. Unity gives values for its configured axes
        /// and throws for a name that isn't set up.
        /// </summary>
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
