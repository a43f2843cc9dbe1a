// Stand-in for Unity's Android bridge on a device without the game's Java plugins: each call is written to the
// log with its arguments and answers the default value (an object answer is a further stand-in object); a runnable handed to
// runOnUiThread runs at once, as the UI thread would run it.
using System;

namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();

    public class AndroidJavaException : Exception { public AndroidJavaException(string message) : base(message) { } }

    public class AndroidJavaObject : IDisposable
    {
        protected readonly string className;
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        protected T Answer<T>(string member, object[] args)
        {
            UnityEngine.Debug.Log($"[android] {className}.{member}({string.Join(", ", args ?? new object[0])})");
            foreach (object a in args ?? new object[0]) if (member == "runOnUiThread" && a is AndroidJavaRunnable r) r();
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(className + "." + member);
            return default(T);
        }

        public void Call(string method, params object[] args) => Answer<object>(method, args);
        public T Call<T>(string method, params object[] args) => Answer<T>(method, args);
        public void CallStatic(string method, params object[] args) => Answer<object>(method, args);
        public T CallStatic<T>(string method, params object[] args) => Answer<T>(method, args);
        public T Get<T>(string field) => Answer<T>(field, null);
        public T GetStatic<T>(string field) => Answer<T>(field, null);
        public void Set<T>(string field, T value) { }
        public void SetStatic<T>(string field, T value) { }
        public IntPtr GetRawObject() => IntPtr.Zero;
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public class AndroidJavaProxy
    {
        public readonly string javaInterface;
        public AndroidJavaProxy(string javaInterface) { this.javaInterface = javaInterface; }
    }
}
