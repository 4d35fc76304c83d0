// Stand-in for the Unity engine (not Unity's code): JsonUtility, handed on to Newtonsoft.Json through
// a contract resolver that applies Unity's serialization rules. A class is written as its fields:
// public ones and private ones marked [SerializeField], base class fields first; static, readonly,
// const and [NonSerialized] fields are left out, and so are properties. A field is written only when
// its type is one Unity serializes: a primitive, enum (as its number), string, an engine struct
// (Vector3, Color...), a [Serializable] class or struct of the game, or an array or List<T> of one of
// those; dictionaries, interfaces and other types are skipped. A null string is written as "", a
// null list or array as [], and a null object (a field or an item) as one with its defaults.
// ISerializationCallbackReceiver gets OnBeforeSerialize before its object is written and
// OnAfterDeserialize after it is read, nested objects included.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityContractResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            FloatFormatHandling = FloatFormatHandling.Symbol,
            DateParseHandling = DateParseHandling.None,
        };

        public static string ToJson(object obj) { return ToJson(obj, false); }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return string.Empty;
            var writer = new StringWriter();
            using (var json = new JsonTextWriter(writer) { Formatting = prettyPrint ? Formatting.Indented : Formatting.None, Indentation = 4 })
                JsonSerializer.Create(Settings).Serialize(json, obj);
            return writer.ToString();
        }

        /// <summary>A new object of T filled from the JSON; null for empty text.</summary>
        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            try { return JsonConvert.DeserializeObject(json, type, Settings); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
        }

        /// <summary>Sets the fields named in the JSON on an existing object; the others keep their values.</summary>
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json)) return;
            try { JsonConvert.PopulateObject(json, objectToOverwrite, Settings); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
        }

        /// <summary>Unity's rules for which fields are written and how objects are made and told.</summary>
        sealed class UnityContractResolver : DefaultContractResolver
        {
            static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

            static bool IsEngineStruct(Type t) { return t.IsValueType && !t.IsPrimitive && !t.IsEnum && t.Assembly == typeof(Object).Assembly; }

            /// <summary>A type Unity writes as an element: not an array or list itself.</summary>
            static bool IsSerializableElement(Type t)
            {
                if (t.IsPrimitive || t.IsEnum || t == typeof(string) || IsEngineStruct(t)) return true;
                if (t.IsAbstract || t.IsInterface || typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t)) return false;
                if (t.Assembly == typeof(object).Assembly || typeof(IDictionary).IsAssignableFrom(t)) return false;
                return t.IsDefined(typeof(SerializableAttribute), false);
            }

            static bool IsSerializableType(Type t)
            {
                if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableElement(t.GetElementType());
                if (IsList(t)) return IsSerializableElement(t.GetGenericArguments()[0]);
                return IsSerializableElement(t);
            }

            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var chain = new List<Type>();
                for (var t = objectType; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType) chain.Insert(0, t);
                var members = new List<MemberInfo>();
                foreach (var t in chain)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !IsSerializableType(f.FieldType)) continue;
                        if (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) members.Add(f);
                    }
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                p.ValueProvider = new NullAsEmpty(p.ValueProvider, ((FieldInfo)member).FieldType);
                return p;
            }

            /// <summary>Every class or struct but arrays and lists is written as an object of fields.</summary>
            protected override JsonContract CreateContract(Type objectType)
            {
                if (objectType.IsArray || IsList(objectType) || objectType.IsPrimitive || objectType.IsEnum || objectType == typeof(string))
                    return base.CreateContract(objectType);
                return CreateObjectContract(objectType);
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                var contract = base.CreateObjectContract(objectType);
                contract.DefaultCreator = () => New(objectType);
                contract.DefaultCreatorNonPublic = false;
                if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType))
                {
                    contract.OnSerializingCallbacks.Add((o, c) => ((ISerializationCallbackReceiver)o).OnBeforeSerialize());
                    contract.OnDeserializedCallbacks.Add((o, c) => ((ISerializationCallbackReceiver)o).OnAfterDeserialize());
                }
                return contract;
            }

            /// <summary>As Unity makes objects: through the parameterless constructor, public or not, when there is one.</summary>
            internal static object New(Type t)
            {
                if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                    return Activator.CreateInstance(t, true);
                return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            }
        }

        /// <summary>Reads a null string, list, array or object field as its empty form, as Unity writes it.</summary>
        sealed class NullAsEmpty : IValueProvider
        {
            readonly IValueProvider _Inner;
            readonly Type _Type;

            public NullAsEmpty(IValueProvider inner, Type type) { _Inner = inner; _Type = type; }

            public void SetValue(object target, object value) { _Inner.SetValue(target, value); }

            public object GetValue(object target) { return Filled(_Inner.GetValue(target), _Type); }

            /// <summary>The value, or its empty form for null; a list or array with null items is copied with them filled.</summary>
            static object Filled(object v, Type type)
            {
                if (type.IsValueType) return v;
                if (v == null)
                {
                    if (type == typeof(string)) return string.Empty;
                    if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
                    return UnityContractResolver.New(type);
                }
                if (v is IList list && list.Contains(null))
                {
                    var item = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                    var copy = type.IsArray ? (IList)Array.CreateInstance(item, list.Count) : (IList)Activator.CreateInstance(type);
                    for (int i = 0; i < list.Count; i++)
                        if (type.IsArray) copy[i] = Filled(list[i], item); else copy.Add(Filled(list[i], item));
                    return copy;
                }
                return v;
            }
        }
    }
}
