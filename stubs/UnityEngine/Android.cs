// Stands in for the Unity engine: the Android Java bridge; this is no Android device, so every call does nothing and returns the default value.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args)
        {
        }

        public void Call(string methodName, params object[] args)
        {
        }

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            return default(ReturnType);
        }

        public void CallStatic(string methodName, params object[] args)
        {
        }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            return default(ReturnType);
        }

        public FieldType Get<FieldType>(string fieldName)
        {
            return default(FieldType);
        }

        public void Set<FieldType>(string fieldName, FieldType val)
        {
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            return default(FieldType);
        }

        public void SetStatic<FieldType>(string fieldName, FieldType val)
        {
        }

        public IntPtr GetRawObject()
        {
            return IntPtr.Zero;
        }

        public IntPtr GetRawClass()
        {
            return IntPtr.Zero;
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }

    public struct jvalue
    {
        public bool z;
        public byte b;
        public char c;
        public short s;
        public int i;
        public long j;
        public float f;
        public double d;
        public IntPtr l;
    }

    public static class AndroidJNIHelper
    {
        public static IntPtr GetMethodID(IntPtr javaClass, string methodName, string signature)
        {
            return IntPtr.Zero;
        }

        public static jvalue[] CreateJNIArgArray(object[] args)
        {
            // Unity fills each jvalue from the matching argument; here every entry stays zeroed
            // and only the length follows args, so a null args throws NullReferenceException.
            return new jvalue[args.Length];
        }
    }

    public static class AndroidJNI
    {
        public static void CallVoidMethod(IntPtr obj, IntPtr methodID, jvalue[] args)
        {
        }

        public static bool CallBooleanMethod(IntPtr obj, IntPtr methodID, jvalue[] args)
        {
            return false;
        }

        public static IntPtr CallObjectMethod(IntPtr obj, IntPtr methodID, jvalue[] args)
        {
            return IntPtr.Zero;
        }
    }
}
