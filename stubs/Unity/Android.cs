// Stand-in for the Unity engine: Android's Java bridge, printing each call it gets, and Permission answering as off-Android.
using System;
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        readonly string className;

        public AndroidJavaObject(string className, params object[] args) : this(className) => Print("new " + className, args);
        // An object handed back by a call, named after that call; prints nothing.
        private protected AndroidJavaObject(string className) => this.className = className;

        public void Call(string methodName, params object[] args) => Print(className + "." + methodName, args);

        public T Call<T>(string methodName, params object[] args)
        {
            Call(methodName, args);
            // For AndroidJavaObject this gives a new object named after the method, and T's
            // default (0, false, null) otherwise. Unity returns the Java method's result.
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(methodName) : default;
        }

        public T CallStatic<T>(string methodName, params object[] args) => Call<T>(methodName, args);

        public T GetStatic<T>(string fieldName) => Call<T>(fieldName, null);

        static void Print(string what, object[] args) => Console.WriteLine("AndroidJava " + what + (args == null ? "" :
            "(" + string.Join(", ", args.Select(a => a is AndroidJavaObject o ? o.className : a is string s ? "\"" + s + "\"" : a ?? "null")) + ")"));
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}

namespace UnityEngine.Android
{
    public struct Permission
    {
        public static bool HasUserAuthorizedPermission(string permission) => true;
        public static void RequestUserPermission(string permission) => Console.WriteLine("RequestUserPermission " + permission);
    }
}
