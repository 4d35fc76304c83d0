// Stand-in for Unity's Android Java bridge (not Unity's code): AndroidJavaObject, AndroidJavaClass,
// AndroidJNI and AndroidJNIHelper, dispatched to the stand-in Java side in JavaVM by class name.
using System;

namespace UnityEngine
{
    public sealed class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message) { }
    }

#pragma warning disable CS8981 // JNI's own name
    /// <summary>One JNI argument; only the slots the game fills (int and object reference).</summary>
    public struct jvalue
    {
        public int i;
        public IntPtr l;
    }
#pragma warning restore CS8981

    public class AndroidJavaObject : IDisposable
    {
        internal object _Object;
        internal Type _Class;
        IntPtr _RawObject, _RawClass;

        AndroidJavaObject() { }

        /// <summary>Creates a Java object of the named class with the constructor that takes these arguments.</summary>
        public AndroidJavaObject(string className, params object[] args)
        {
            _Class = JavaVM.FindClass(className);
            _Object = JavaVM.New(_Class, args);
        }

        /// <summary>Wraps the Java object behind a JNI reference.</summary>
        public AndroidJavaObject(IntPtr jobject)
        {
            _Object = JavaVM.Deref(jobject);
            _Class = _Object.GetType();
        }

        internal AndroidJavaObject(Type type) { _Class = type; }

        internal static AndroidJavaObject Wrap(object value) { return new AndroidJavaObject { _Object = value, _Class = value.GetType() }; }

        public void Call(string methodName, params object[] args) { JavaVM.Call(_Class, _Object, methodName, args); }

        public T Call<T>(string methodName, params object[] args) { return JavaVM.Return<T>(JavaVM.Call(_Class, _Object, methodName, args)); }

        public T Get<T>(string fieldName) { return JavaVM.Return<T>(JavaVM.Get(_Class, _Object, fieldName)); }

        public void Set<T>(string fieldName, T val) { JavaVM.Set(_Class, _Object, fieldName, val); }

        public T GetStatic<T>(string fieldName) { return JavaVM.Return<T>(JavaVM.Get(_Class, null, fieldName)); }

        public IntPtr GetRawObject()
        {
            if (_RawObject == IntPtr.Zero) _RawObject = JavaVM.NewRef((object)_Object ?? _Class);
            return _RawObject;
        }

        public IntPtr GetRawClass()
        {
            if (_RawClass == IntPtr.Zero) _RawClass = JavaVM.NewRef(_Class);
            return _RawClass;
        }

        public void Dispose()
        {
            JavaVM.DeleteRef(_RawObject);
            JavaVM.DeleteRef(_RawClass);
            _RawObject = _RawClass = IntPtr.Zero;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(JavaVM.FindClass(className)) { }
    }

    public static class AndroidJNI
    {
        public static IntPtr FindClass(string name) { return JavaVM.NewRef(JavaVM.FindClass(name)); }
        public static IntPtr NewGlobalRef(IntPtr obj) { return JavaVM.NewRef(JavaVM.Deref(obj)); }
        public static bool CallBooleanMethod(IntPtr obj, IntPtr methodID, jvalue[] args) { return (bool)JavaVM.CallJni(obj, methodID, args); }
        public static IntPtr CallObjectMethod(IntPtr obj, IntPtr methodID, jvalue[] args) { return JavaVM.NewRef(JavaVM.CallJni(obj, methodID, args)); }
        public static string CallStringMethod(IntPtr obj, IntPtr methodID, jvalue[] args) { return (string)JavaVM.CallJni(obj, methodID, args); }
    }

    public static class AndroidJNIHelper
    {
        public static IntPtr GetMethodID(IntPtr javaClass, string methodName) { return JavaVM.GetMethodID(javaClass, methodName); }

        /// <summary>The signature is not needed here: the call's arguments select the method.</summary>
        public static IntPtr GetMethodID(IntPtr javaClass, string methodName, string signature) { return JavaVM.GetMethodID(javaClass, methodName); }

        /// <summary>A Java array holding a copy of the elements.</summary>
        public static IntPtr ConvertToJNIArray(Array array) { return JavaVM.NewRef(array.Clone()); }
    }
}
