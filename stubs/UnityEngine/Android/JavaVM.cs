// Stand-in for the Java side of an Android device (not Unity's code, not Android's). A registry maps
// Java class names to small C# classes that stand in for them; a Java object is an instance of such
// a class, a static member is a static C# member. Methods are found by name and argument count, fields
// by name (a C# field or property). JNI references are handles in a table.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class JavaVM
    {
        internal const string UnityPlayerActivity = "com.unity3d.player.UnityPlayerActivity";

        static readonly Dictionary<string, Type> Builtin = new Dictionary<string, Type>
        {
            { "com.unity3d.player.UnityPlayer", typeof(Android.UnityPlayer) },
            { UnityPlayerActivity, typeof(Android.Activity) },
            { "android.content.ContextWrapper", typeof(Android.ContextWrapper) },
            { "android.os.Build$VERSION", typeof(Android.BuildVersion) },
            { "java.io.File", typeof(Android.JavaFile) },
            { "com.google.android.gms.common.api.GoogleApiClient", typeof(SocialPlatforms.GoogleApiClient) },
        };

        internal static readonly Dictionary<string, Type> Classes = new Dictionary<string, Type>(Builtin);
        /// <summary>The Java class of the activity the player runs (the manifest's launcher activity).</summary>
        internal static string MainActivity = UnityPlayerActivity;
        static readonly Dictionary<IntPtr, object> Refs = new Dictionary<IntPtr, object>();
        static long _NextRef;

        /// <summary>A method ID: the class it was looked up on and its name.</summary>
        internal sealed class MethodID { public Type Class; public string Name; }

        internal static void Reset()
        {
            Classes.Clear();
            foreach (var pair in Builtin) Classes.Add(pair.Key, pair.Value);
            MainActivity = UnityPlayerActivity;
            Refs.Clear();
            _NextRef = 0;
            Android.UnityPlayer.Reset();
        }

        internal static Type FindClass(string name)
        {
            if (Classes.TryGetValue(name.Replace('/', '.'), out var type)) return type;
            throw new AndroidJavaException("java.lang.ClassNotFoundException: " + name);
        }

        internal static object New(Type type, object[] args)
        {
            var ctor = type.GetConstructors().FirstOrDefault(c => c.GetParameters().Length == args.Length);
            if (ctor == null) throw new AndroidJavaException("java.lang.NoSuchMethodError: <init> of " + type.Name + " with " + args.Length + " arguments");
            return Run(() => ctor.Invoke(args.Select(ToJava).ToArray()));
        }

        static MethodInfo Method(Type type, bool isStatic, string name, int count)
        {
            var flags = BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
            var m = type.GetMethods(flags).FirstOrDefault(x => x.Name == name && x.GetParameters().Length == count);
            if (m == null) throw new AndroidJavaException("java.lang.NoSuchMethodError: " + name + " of " + type.Name + " with " + count + " arguments");
            return m;
        }

        /// <summary>Calls a method of a Java object, or a static one when <paramref name="target"/> is null.</summary>
        internal static object Call(Type type, object target, string name, object[] args)
        {
            var m = Method(type, target == null, name, args.Length);
            return Run(() => m.Invoke(target, args.Select(ToJava).ToArray()));
        }

        static MemberInfo Field(Type type, bool isStatic, string name)
        {
            var flags = BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
            var member = (MemberInfo)type.GetField(name, flags) ?? type.GetProperty(name, flags);
            if (member == null) throw new AndroidJavaException("java.lang.NoSuchFieldError: " + name + " of " + type.Name);
            return member;
        }

        internal static object Get(Type type, object target, string name)
        {
            var member = Field(type, target == null, name);
            return member is FieldInfo f ? f.GetValue(target) : ((PropertyInfo)member).GetValue(target);
        }

        internal static void Set(Type type, object target, string name, object value)
        {
            var member = Field(type, target == null, name);
            if (member is FieldInfo f) f.SetValue(target, ToJava(value));
            else ((PropertyInfo)member).SetValue(target, ToJava(value));
        }

        /// <summary>What a C# argument is on the Java side: a wrapped object is the object itself.</summary>
        static object ToJava(object value)
        {
            if (value is AndroidJavaClass c) return c._Class;
            if (value is AndroidJavaObject o) return o._Object;
            return value;
        }

        static object Run(Func<object> call)
        {
            try { return call(); }
            catch (TargetInvocationException e) { throw new AndroidJavaException((e.InnerException ?? e).ToString()); }
        }

        internal static T Return<T>(object value)
        {
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)(value == null ? null : AndroidJavaObject.Wrap(value));
            if (value == null) return default(T);
            return (T)value;
        }

        #region JNI references

        internal static IntPtr NewRef(object value)
        {
            if (value == null) return IntPtr.Zero;
            var handle = new IntPtr(++_NextRef);
            Refs[handle] = value;
            return handle;
        }

        internal static object Deref(IntPtr handle)
        {
            if (handle == IntPtr.Zero) return null;
            if (Refs.TryGetValue(handle, out var value)) return value;
            throw new AndroidJavaException("JNI ERROR: invalid reference " + handle);
        }

        internal static void DeleteRef(IntPtr handle) { Refs.Remove(handle); }

        internal static IntPtr GetMethodID(IntPtr clazz, string name)
        {
            return NewRef(new MethodID { Class = (Type)Deref(clazz), Name = name });
        }

        /// <summary>A JNI call: the method is looked up on the object's class, its arguments read by parameter type.</summary>
        internal static object CallJni(IntPtr obj, IntPtr methodID, jvalue[] args)
        {
            var target = Deref(obj);
            var id = (MethodID)Deref(methodID);
            if (!id.Class.IsInstanceOfType(target)) throw new AndroidJavaException("JNI ERROR: " + id.Name + " called on an object of another class");
            var m = Method(target.GetType(), false, id.Name, args.Length);
            var ps = m.GetParameters();
            var values = new object[args.Length];
            for (int i = 0; i < args.Length; i++)
                values[i] = ps[i].ParameterType == typeof(int) ? args[i].i : Deref(args[i].l);
            return Run(() => m.Invoke(target, values));
        }

        #endregion
    }
}
