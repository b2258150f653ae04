// Stand-in for UnityEngine.JsonUtility (Unity can't be had here): Unity's serialization rules (public or [SerializeField] fields, [Serializable] nesting, arrays/List<>, enums as ints, no properties) over System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine {
	public static class JsonUtility {
		const int MaxDepth = 10;

		public static string ToJson(object obj) => ToJson(obj, false);

		public static string ToJson(object obj, bool prettyPrint) {
			if (obj == null) return "";
			using var stream = new MemoryStream();
			var options = new JsonWriterOptions { Indented = prettyPrint, IndentSize = 4, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
			using (var writer = new Utf8JsonWriter(stream, options)) WriteObject(writer, obj, obj.GetType(), 0);
			return Encoding.UTF8.GetString(stream.ToArray());
		}

		public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

		public static object FromJson(string json, Type type) {
			if (string.IsNullOrEmpty(json)) return null;
			if (type == null) throw new ArgumentNullException(nameof(type));
			// This stub refuses only abstract types and interfaces, unlike Unity, which also
			// throws for types derived from UnityEngine.Object, such as MonoBehaviour or
			// ScriptableObject.
			if (type.IsAbstract || type.IsInterface) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
			JsonDocument doc;
			try {
				doc = JsonDocument.Parse(json);
			} catch (JsonException e) {
				throw new ArgumentException("JSON parse error: " + e.Message);
			}
			using (doc) {
				if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
				return ReadObject(doc.RootElement, type, 0);
			}
		}

		// Serialized fields of a type: base classes first (engine base classes excluded), declaration order.
		static IEnumerable<FieldInfo> SerializedFields(Type type) {
			var chain = new List<Type>();
			for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType) {
				if (t != type && t.Namespace == "UnityEngine") break;
				chain.Insert(0, t);
			}
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			return chain.SelectMany(t => t.GetFields(flags).OrderBy(f => f.MetadataToken))
				.Where(f => !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true))
					&& IsSupported(f.FieldType, true));
		}

		static bool IsPrimitive(Type t) => t.IsPrimitive && t != typeof(IntPtr) && t != typeof(UIntPtr) || t == typeof(string) || t.IsEnum;

		static bool IsComposite(Type t) =>
			!t.IsAbstract && !t.IsInterface && !t.IsGenericType && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly
			&& (t.IsValueType && t.Namespace == "UnityEngine" || t.IsDefined(typeof(SerializableAttribute), false) && !t.IsPrimitive && !t.IsEnum && t != typeof(string));

		static Type ElementType(Type t) {
			if (t.IsArray) return t.GetArrayRank() == 1 ? t.GetElementType() : null;
			return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
		}

		static bool IsSupported(Type t, bool allowList) {
			Type e = ElementType(t);
			if (e != null) return allowList && IsSupported(e, false);
			return IsPrimitive(t) || IsComposite(t);
		}

		static void WriteObject(Utf8JsonWriter w, object obj, Type type, int depth) {
			w.WriteStartObject();
			if (depth <= MaxDepth) {
				foreach (FieldInfo f in SerializedFields(type)) {
					if (depth == MaxDepth && !IsPrimitive(ElementType(f.FieldType) ?? f.FieldType)) continue;
					w.WritePropertyName(f.Name);
					WriteValue(w, f.GetValue(obj), f.FieldType, depth + 1);
				}
			}
			w.WriteEndObject();
		}

		static void WriteValue(Utf8JsonWriter w, object value, Type type, int depth) {
			Type e = ElementType(type);
			if (e != null) {
				w.WriteStartArray();
				if (value != null) foreach (object item in (IEnumerable)value) WriteValue(w, item, e, depth);
				w.WriteEndArray();
			} else if (type == typeof(string)) {
				w.WriteStringValue((string)value ?? "");
			} else if (type == typeof(bool)) {
				w.WriteBooleanValue((bool)value);
			} else if (type == typeof(float) || type == typeof(double)) {
				string s = type == typeof(float) ? ((float)value).ToString("R", CultureInfo.InvariantCulture) : ((double)value).ToString("R", CultureInfo.InvariantCulture);
				if (s.IndexOfAny(new[] { '.', 'E', 'N', 'I' }) < 0) s += ".0";
				w.WriteRawValue(s, true);
			} else if (type.IsEnum || type.IsPrimitive) {
				if (type == typeof(char)) w.WriteNumberValue((char)value);
				else if (type.IsEnum ? Type.GetTypeCode(Enum.GetUnderlyingType(type)) == TypeCode.UInt64 : type == typeof(ulong)) w.WriteNumberValue(Convert.ToUInt64(value));
				else w.WriteNumberValue(Convert.ToInt64(value));
			} else {
				WriteObject(w, value ?? NewInstance(type), type, depth);
			}
		}

		static object NewInstance(Type type) {
			if (type.IsValueType) return Activator.CreateInstance(type);
			ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
		}

		static object ReadObject(JsonElement json, Type type, int depth) {
			object obj = NewInstance(type);
			if (depth > MaxDepth) return obj;
			foreach (FieldInfo f in SerializedFields(type)) {
				if (!json.TryGetProperty(f.Name, out JsonElement v)) continue;
				if (TryRead(v, f.FieldType, depth + 1, out object value)) f.SetValue(obj, value);
			}
			return obj;
		}

		// Values of the wrong JSON kind leave the field as it was.
		static bool TryRead(JsonElement v, Type type, int depth, out object value) {
			value = null;
			Type e = ElementType(type);
			if (e != null) {
				if (v.ValueKind != JsonValueKind.Array) return false;
				var items = new List<object>();
				foreach (JsonElement item in v.EnumerateArray()) items.Add(TryRead(item, e, depth, out object x) ? x : (e.IsValueType ? Activator.CreateInstance(e) : null));
				if (type.IsArray) {
					Array arr = Array.CreateInstance(e, items.Count);
					for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i);
					value = arr;
				} else {
					var list = (IList)Activator.CreateInstance(type);
					foreach (object item in items) list.Add(item);
					value = list;
				}
				return true;
			}
			if (type == typeof(string)) {
				if (v.ValueKind != JsonValueKind.String) return false;
				value = v.GetString();
				return true;
			}
			if (type == typeof(bool)) {
				if (v.ValueKind != JsonValueKind.True && v.ValueKind != JsonValueKind.False) return false;
				value = v.GetBoolean();
				return true;
			}
			if (type.IsPrimitive || type.IsEnum) {
				if (v.ValueKind != JsonValueKind.Number) return false;
				Type target = type.IsEnum ? Enum.GetUnderlyingType(type) : type;
				object n;
				if (target == typeof(float) || target == typeof(double)) n = v.GetDouble();
				else if (v.TryGetInt64(out long l)) n = l;
				else if (v.TryGetUInt64(out ulong u)) n = u;
				else n = Math.Truncate(v.GetDouble());
				try {
					value = target == typeof(char) ? (char)Convert.ToUInt16(n) : Convert.ChangeType(n, target, CultureInfo.InvariantCulture);
				} catch (OverflowException) {
					return false;
				}
				if (type.IsEnum) value = Enum.ToObject(type, value);
				return true;
			}
			if (v.ValueKind != JsonValueKind.Object) return false;
			value = ReadObject(v, type, depth);
			return true;
		}
	}
}
