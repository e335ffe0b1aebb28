// Stand-in for Unity (UnityEngine): Input, Application and the Android bridge (prints each call); not the engine.
using System;
using System.Linq;

namespace UnityEngine
{
    public static class Input
    {
        static bool s_Pressed, s_Down, s_Up;
        public static Vector3 mousePosition { get; private set; }
        /// <summary>
        /// Only button 0 ever reads as pressed in this stub, whereas Unity also reports the right
        /// and middle buttons.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && s_Pressed;
        public static bool GetMouseButtonDown(int button) => button == 0 && s_Down;
        public static bool GetMouseButtonUp(int button) => button == 0 && s_Up;
        internal static void Set(bool pressed, Vector3 position)
        {
            mousePosition = position;
            if (pressed && !s_Pressed) s_Down = true;
            if (!pressed && s_Pressed) s_Up = true;
            s_Pressed = pressed;
        }
        internal static void EndFrame() => s_Down = s_Up = false;
        internal static void Clear() { EndFrame(); s_Pressed = false; mousePosition = Vector3.zero; }
    }

    public static class Application
    {
        /// <summary>
        /// Prints the URL instead of opening it as Unity does.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("[application] OpenURL " + url);
    }

    public class AndroidJavaObject : IDisposable
    {
        protected readonly string m_Name;
        public AndroidJavaObject(string className, params object[] args)
        {
            m_Name = className;
            if (!(this is AndroidJavaClass)) Print("new", className, args);
        }
        static string Args(object[] args) => string.Join(", ", args.Select(a => a?.ToString() ?? "null"));
        static void Print(string what, string member, object[] args) => Console.WriteLine("[android] " + what + " " + member + (args == null ? "" : "(" + Args(args) + ")"));
        public void Call(string methodName, params object[] args) => Print("Call", m_Name + "." + methodName, args);
        /// <summary>
        /// Nothing reaches Java: the call is printed and a default value or a named placeholder
        /// object comes back, where Unity runs the Java method.
        /// </summary>
        public T Call<T>(string methodName, params object[] args) { Print("Call", m_Name + "." + methodName, args); return Default<T>(m_Name + "." + methodName); }
        public void CallStatic(string methodName, params object[] args) => Print("CallStatic", m_Name + "." + methodName, args);
        public T CallStatic<T>(string methodName, params object[] args) { Print("CallStatic", m_Name + "." + methodName, args); return Default<T>(m_Name + "." + methodName); }
        public T GetStatic<T>(string fieldName) { Print("GetStatic", m_Name + "." + fieldName, null); return Default<T>(m_Name + "." + fieldName); }
        // Java objects handed back are hosts named after the member that produced them; other values are defaults.
        static T Default<T>(string name) => typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(name, true) : default;
        AndroidJavaObject(string name, bool handle) => m_Name = name;
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
