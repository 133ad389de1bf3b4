// Stand-in for Unity's Android bridge (AndroidJavaClass, AndroidJavaObject, AndroidJNI): inert, not the real
// library. No Java runs: a call does nothing, an object asked for is a blank one named by where it came from.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        private readonly string _name;

        public AndroidJavaObject(string name)
        {
            _name = name;
        }

        public void Call(string methodName, params object[] args)
        {
        }

        public IntPtr GetRawObject()
        {
            return IntPtr.Zero;
        }

        protected T Blank<T>(string member)
        {
            if (typeof(T) == typeof(AndroidJavaObject))
            {
                return (T)(object)new AndroidJavaObject(_name + "." + member);
            }
            return default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return Blank<T>(methodName);
        }

        public T GetStatic<T>(string fieldName)
        {
            return Blank<T>(fieldName);
        }
    }

    public static class AndroidJNI
    {
        public static IntPtr NewGlobalRef(IntPtr obj)
        {
            return obj;
        }
    }
}
