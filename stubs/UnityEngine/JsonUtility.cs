// Stand-in for the engine's JSON helper: hands on to System.Text.Json with the engine's field rules
// (public fields and [SerializeField] private fields, no properties).
using System;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
	public static class JsonUtility
	{
		static readonly JsonSerializerOptions compact = Options(false);
		static readonly JsonSerializerOptions pretty = Options(true);

		static JsonSerializerOptions Options(bool indented)
		{
			DefaultJsonTypeInfoResolver resolver = new DefaultJsonTypeInfoResolver();
			resolver.Modifiers.Add(FieldsOnly);
			return new JsonSerializerOptions { WriteIndented = indented, IncludeFields = true, TypeInfoResolver = resolver };
		}

		static void FieldsOnly(JsonTypeInfo info)
		{
			if (info.Kind != JsonTypeInfoKind.Object || info.Type.IsPrimitive)
				return;
			info.Properties.Clear();
			if (info.CreateObject == null && !info.Type.IsAbstract)
			{
				Type t = info.Type;
				info.CreateObject = () => Activator.CreateInstance(t, true);
			}
			for (Type t = info.Type; t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)))
						continue;
					JsonPropertyInfo p = info.CreateJsonPropertyInfo(f.FieldType, f.Name);
					FieldInfo field = f;
					p.Get = o => field.GetValue(o);
					p.Set = (o, v) => field.SetValue(o, v);
					info.Properties.Add(p);
				}
		}

		public static string ToJson(object obj) => ToJson(obj, false);

		public static string ToJson(object obj, bool prettyPrint) => obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? pretty : compact);

		public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

		/// <summary>
		/// Any type System.Text.Json reads is accepted here; Unity throws unless the JSON is an
		/// object.
		/// </summary>
		public static object FromJson(string json, Type type) => string.IsNullOrEmpty(json) ? null : JsonSerializer.Deserialize(json, type, compact);
	}
}
