using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;


namespace LitJson
{
	/// <summary>
	/// Maps JSON text to objects and objects to JSON text.
	/// A type's mapped members are its public fields, its public properties and every field or
	/// property marked Include, whatever its access; members marked Ignore are left out. A value
	/// from JSON goes into any mapped member with a setter (a property without Include needs a
	/// public setter); ToJson writes the mapped members with a getter (a property without
	/// Include needs a public getter and a public setter). JSON keys with no member are skipped.
	/// Objects are created through their parameterless constructor, private or not.
	/// A JSON primitive (int, long, double, string, bool) goes into a member of another type
	/// through an importer for that pair: registered ones first, then the built-in numeric ones
	/// (int to long, float, double, ...; double to float, ...). Enums take an int or a name.
	/// </summary>
	public class JsonMapper
	{
		/// <summary>
		/// Maps a private field, or a private, set-only or object-typed property.
		/// </summary>
		[AttributeUsage (AttributeTargets.Field | AttributeTargets.Property)]
		public class Include : Attribute
		{
		}

		/// <summary>
		/// Leaves a field or property out of the mapping.
		/// </summary>
		[AttributeUsage (AttributeTargets.Field | AttributeTargets.Property)]
		public class IgnoreAttribute : Attribute
		{
		}


		private const int max_nesting_depth = 100;

		// Socket callbacks map JSON off the main thread, so every table is used under this lock.
		private static readonly object sync = new object ();

		private static Dictionary<Type, Dictionary<string, PropertyMetadata>> import_members =
			new Dictionary<Type, Dictionary<string, PropertyMetadata>> ();
		private static Dictionary<Type, List<PropertyMetadata>> export_members =
			new Dictionary<Type, List<PropertyMetadata>> ();

		// Keyed by the JSON value's type, then by the target type.
		private static Dictionary<Type, Dictionary<Type, ImporterFunc>> base_importers =
			new Dictionary<Type, Dictionary<Type, ImporterFunc>> ();
		private static Dictionary<Type, Dictionary<Type, ImporterFunc>> custom_importers =
			new Dictionary<Type, Dictionary<Type, ImporterFunc>> ();
		private static Dictionary<Type, ExporterFunc> custom_exporters =
			new Dictionary<Type, ExporterFunc> ();


		static JsonMapper ()
		{
			AddBaseImporter<int, byte>    (delegate (int v) { return Convert.ToByte (v); });
			AddBaseImporter<int, sbyte>   (delegate (int v) { return Convert.ToSByte (v); });
			AddBaseImporter<int, short>   (delegate (int v) { return Convert.ToInt16 (v); });
			AddBaseImporter<int, ushort>  (delegate (int v) { return Convert.ToUInt16 (v); });
			AddBaseImporter<int, uint>    (delegate (int v) { return Convert.ToUInt32 (v); });
			AddBaseImporter<int, ulong>   (delegate (int v) { return Convert.ToUInt64 (v); });
			AddBaseImporter<int, long>    (delegate (int v) { return (long) v; });
			AddBaseImporter<int, float>   (delegate (int v) { return (float) v; });
			AddBaseImporter<int, double>  (delegate (int v) { return (double) v; });
			AddBaseImporter<int, decimal> (delegate (int v) { return (decimal) v; });

			AddBaseImporter<long, ulong>   (delegate (long v) { return Convert.ToUInt64 (v); });
			AddBaseImporter<long, float>   (delegate (long v) { return (float) v; });
			AddBaseImporter<long, double>  (delegate (long v) { return (double) v; });
			AddBaseImporter<long, decimal> (delegate (long v) { return (decimal) v; });

			AddBaseImporter<double, float>   (delegate (double v) { return (float) v; });
			AddBaseImporter<double, decimal> (delegate (double v) { return (decimal) v; });
		}


		#region Registration
		private static ImporterFunc Untyped<TJson, TValue> (ImporterFunc<TJson, TValue> importer)
		{
			return delegate (object input) { return importer ((TJson) input); };
		}

		private static void AddImporter (Dictionary<Type, Dictionary<Type, ImporterFunc>> table,
		                                 Type json_type, Type value_type, ImporterFunc importer)
		{
			if (! table.ContainsKey (json_type))
				table.Add (json_type, new Dictionary<Type, ImporterFunc> ());
			table[json_type][value_type] = importer;
		}

		private static void AddBaseImporter<TJson, TValue> (ImporterFunc<TJson, TValue> importer)
		{
			AddImporter (base_importers, typeof (TJson), typeof (TValue), Untyped (importer));
		}

		private static ImporterFunc FindImporter (
			Dictionary<Type, Dictionary<Type, ImporterFunc>> table, Type json_type, Type value_type)
		{
			Dictionary<Type, ImporterFunc> by_value;
			ImporterFunc importer;
			lock (sync) {
				if (table.TryGetValue (json_type, out by_value) &&
				    by_value.TryGetValue (value_type, out importer))
					return importer;
			}
			return null;
		}

		/// <summary>
		/// Writes every value of type T through exporter (registering T again replaces it).
		/// </summary>
		public static void RegisterExporter<T> (ExporterFunc<T> exporter)
		{
			ExporterFunc wrapper = delegate (object obj, JsonWriter writer) {
				exporter ((T) obj, writer);
			};
			lock (sync)
				custom_exporters[typeof (T)] = wrapper;
		}

		/// <summary>
		/// Converts a JSON value read as TJson into a TValue member (registering the pair again
		/// replaces it). Takes precedence over the built-in conversions.
		/// </summary>
		public static void RegisterImporter<TJson, TValue> (ImporterFunc<TJson, TValue> importer)
		{
			ImporterFunc wrapper = Untyped (importer);
			lock (sync)
				AddImporter (custom_importers, typeof (TJson), typeof (TValue), wrapper);
		}
		#endregion


		#region Members
		private static void AddTypeMembers (Type type)
		{
			Dictionary<string, PropertyMetadata> imports = new Dictionary<string, PropertyMetadata> ();
			List<PropertyMetadata> exports = new List<PropertyMetadata> ();
			HashSet<string> seen = new HashSet<string> ();
			BindingFlags flags = BindingFlags.Instance | BindingFlags.Public |
				BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

			// From the type down to its bases: a member hides a base member of the same name.
			for (Type t = type; t != null && t != typeof (object); t = t.BaseType) {
				foreach (FieldInfo f_info in t.GetFields (flags)) {
					if (! seen.Add (f_info.Name) || f_info.IsDefined (typeof (IgnoreAttribute), true))
						continue;
					if (! f_info.IsPublic && ! f_info.IsDefined (typeof (Include), true))
						continue;

					PropertyMetadata data = new PropertyMetadata ();
					data.Info = f_info;
					data.IsField = true;
					data.Type = f_info.FieldType;
					imports[f_info.Name] = data;
					exports.Add (data);
				}

				foreach (PropertyInfo p_info in t.GetProperties (flags)) {
					if (p_info.GetIndexParameters ().Length > 0)
						continue;
					if (! seen.Add (p_info.Name) || p_info.IsDefined (typeof (IgnoreAttribute), true))
						continue;

					bool include = p_info.IsDefined (typeof (Include), true);
					MethodInfo getter = p_info.GetGetMethod (true);
					MethodInfo setter = p_info.GetSetMethod (true);

					PropertyMetadata data = new PropertyMetadata ();
					data.Info = p_info;
					data.IsField = false;
					data.Type = p_info.PropertyType;

					if (setter != null && (include || setter.IsPublic))
						imports[p_info.Name] = data;
					if (getter != null && (include ||
					    (getter.IsPublic && setter != null && setter.IsPublic)))
						exports.Add (data);
				}
			}

			import_members[type] = imports;
			export_members[type] = exports;
		}

		private static Dictionary<string, PropertyMetadata> GetImportMembers (Type type)
		{
			lock (sync) {
				if (! import_members.ContainsKey (type))
					AddTypeMembers (type);
				return import_members[type];
			}
		}

		private static List<PropertyMetadata> GetExportMembers (Type type)
		{
			lock (sync) {
				if (! export_members.ContainsKey (type))
					AddTypeMembers (type);
				return export_members[type];
			}
		}
		#endregion


		#region JSON to objects
		/// <summary>
		/// The JSON text as a JsonData tree; null for an empty text or a JSON null.
		/// </summary>
		public static JsonData ToObject (string json)
		{
			JsonReader reader = new JsonReader (json);
			JsonData tree = (JsonData) ReadWrapper (
				delegate { return new JsonData (); }, reader);
			// Reading on checks that nothing but white space follows the value.
			reader.Read ();
			return tree;
		}

		/// <summary>
		/// The JSON text as a T; with T JsonData this is the JsonData tree.
		/// </summary>
		public static T ToObject<T> (string json)
		{
			return (T) ReadValue (typeof (T), ToObject (json));
		}

		private static IJsonWrapper ReadWrapper (WrapperFactory factory, JsonReader reader)
		{
			if (! reader.Read ())
				return null;
			return BuildWrapper (factory, reader);
		}

		// Builds the value starting at the reader's current token.
		private static IJsonWrapper BuildWrapper (WrapperFactory factory, JsonReader reader)
		{
			if (reader.Token == JsonToken.Null)
				return null;

			IJsonWrapper instance = factory ();

			switch (reader.Token) {
			case JsonToken.ArrayStart:
				instance.SetJsonType (JsonType.Array);
				while (reader.Read () && reader.Token != JsonToken.ArrayEnd)
					((IList) instance).Add (BuildWrapper (factory, reader));
				break;

			case JsonToken.ObjectStart:
				instance.SetJsonType (JsonType.Object);
				while (reader.Read () && reader.Token != JsonToken.ObjectEnd) {
					string property = (string) reader.Value;
					reader.Read ();
					((IDictionary) instance)[property] = BuildWrapper (factory, reader);
				}
				break;

			case JsonToken.String:
				instance.SetString ((string) reader.Value);
				break;

			case JsonToken.Int:
				instance.SetInt ((int) reader.Value);
				break;

			case JsonToken.Long:
				instance.SetLong ((long) reader.Value);
				break;

			case JsonToken.Double:
				instance.SetDouble ((double) reader.Value);
				break;

			case JsonToken.Boolean:
				instance.SetBoolean ((bool) reader.Value);
				break;

			default:
				throw new JsonException ("Unexpected token " + reader.Token);
			}

			return instance;
		}

		private static object ReadValue (Type inst_type, JsonData json)
		{
			Type value_type = Nullable.GetUnderlyingType (inst_type);
			bool nullable = value_type != null || ! inst_type.IsValueType;
			if (value_type == null)
				value_type = inst_type;

			if (json == null || json.GetJsonType () == JsonType.None) {
				if (! nullable)
					throw new JsonException ("Can't assign null to an instance of type " + inst_type);
				return null;
			}

			if (value_type == typeof (JsonData) || value_type == typeof (IJsonWrapper))
				return json;

			switch (json.GetJsonType ()) {
			case JsonType.Array:
				return ReadArray (value_type, json);
			case JsonType.Object:
				return ReadObject (value_type, json);
			default:
				return ReadPrimitive (value_type, json.GetPrimitive ());
			}
		}

		private static object ReadPrimitive (Type inst_type, object value)
		{
			Type json_type = value.GetType ();

			ImporterFunc importer = FindImporter (custom_importers, json_type, inst_type);
			if (importer != null)
				return importer (value);

			if (inst_type.IsAssignableFrom (json_type))
				return value;

			importer = FindImporter (base_importers, json_type, inst_type);
			if (importer != null)
				return importer (value);

			if (inst_type.IsEnum) {
				if (value is string)
					return Enum.Parse (inst_type, (string) value);
				if (value is int || value is long)
					return Enum.ToObject (inst_type, value);
			}

			throw new JsonException (String.Format (
				"Can't assign value '{0}' (type {1}) to type {2}", value, json_type, inst_type));
		}

		private static object CreateInstance (Type type)
		{
			if (type.IsInterface || type.IsAbstract)
				throw new JsonException ("Can't create an instance of " + type);
			try {
				return Activator.CreateInstance (type, true);
			} catch (MissingMethodException e) {
				throw new JsonException ("Type " + type + " has no parameterless constructor", e);
			}
		}

		// The T of the first generic interface of the given definition (IList<>, IDictionary<,>).
		private static Type[] GenericArguments (Type type, Type definition)
		{
			if (type.IsGenericType && type.GetGenericTypeDefinition () == definition)
				return type.GetGenericArguments ();
			foreach (Type i_type in type.GetInterfaces ()) {
				if (i_type.IsGenericType && i_type.GetGenericTypeDefinition () == definition)
					return i_type.GetGenericArguments ();
			}
			return null;
		}

		private static object ReadArray (Type inst_type, JsonData json)
		{
			if (inst_type == typeof (object))
				return json;

			if (inst_type.IsArray) {
				Type elem_type = inst_type.GetElementType ();
				Array array = Array.CreateInstance (elem_type, json.Count);
				for (int i = 0; i < json.Count; i++)
					array.SetValue (ReadValue (elem_type, json[i]), i);
				return array;
			}

			if (! typeof (IList).IsAssignableFrom (inst_type))
				throw new JsonException ("Type " + inst_type + " can't act as an array");

			Type[] args = GenericArguments (inst_type, typeof (IList<>));
			Type item_type = args != null ? args[0] : typeof (object);
			IList list = (IList) CreateInstance (inst_type);
			for (int i = 0; i < json.Count; i++)
				list.Add (ReadValue (item_type, json[i]));
			return list;
		}

		private static object ReadKey (Type key_type, string key)
		{
			if (key_type == typeof (string) || key_type == typeof (object))
				return key;
			if (key_type.IsEnum)
				return Enum.Parse (key_type, key);
			return Convert.ChangeType (key, key_type, CultureInfo.InvariantCulture);
		}

		private static object ReadObject (Type inst_type, JsonData json)
		{
			if (inst_type == typeof (object))
				return json;

			if (typeof (IDictionary).IsAssignableFrom (inst_type)) {
				Type[] args = GenericArguments (inst_type, typeof (IDictionary<,>));
				Type key_type = args != null ? args[0] : typeof (string);
				Type item_type = args != null ? args[1] : typeof (object);
				IDictionary dict = (IDictionary) CreateInstance (inst_type);
				foreach (DictionaryEntry entry in (IDictionary) json)
					dict[ReadKey (key_type, (string) entry.Key)] =
						ReadValue (item_type, (JsonData) entry.Value);
				return dict;
			}

			object instance = CreateInstance (inst_type);
			Dictionary<string, PropertyMetadata> members = GetImportMembers (inst_type);

			foreach (DictionaryEntry entry in (IDictionary) json) {
				PropertyMetadata data;
				if (! members.TryGetValue ((string) entry.Key, out data))
					continue;

				object value = ReadValue (data.Type, (JsonData) entry.Value);
				if (data.IsField)
					((FieldInfo) data.Info).SetValue (instance, value);
				else
					((PropertyInfo) data.Info).SetValue (instance, value, null);
			}

			return instance;
		}
		#endregion


		#region Objects to JSON
		/// <summary>
		/// The object's JSON text: its mapped members, or its items for lists and dictionaries.
		/// </summary>
		public static string ToJson (object obj)
		{
			JsonWriter writer = new JsonWriter ();
			WriteValue (obj, writer, 0);
			return writer.ToString ();
		}

		private static void WriteValue (object obj, JsonWriter writer, int depth)
		{
			if (obj == null) {
				writer.Write (null, false);
				return;
			}

			if (depth > max_nesting_depth)
				throw new JsonException (
					"Max allowed object depth reached while trying to export from type " +
					obj.GetType ());

			if (obj is IJsonWrapper) {
				((IJsonWrapper) obj).ToJson (writer);
				return;
			}

			Type obj_type = obj.GetType ();

			ExporterFunc exporter;
			bool found;
			lock (sync)
				found = custom_exporters.TryGetValue (obj_type, out exporter);
			if (found) {
				exporter (obj, writer);
				return;
			}

			if (obj is string) { writer.Write ((string) obj); return; }
			if (obj is bool)   { writer.Write ((bool) obj);   return; }
			if (obj is double) { writer.Write ((double) obj); return; }
			if (obj is float)  { writer.Write ((float) obj);  return; }
			if (obj is int)    { writer.Write ((int) obj);    return; }
			if (obj is long)   { writer.Write ((long) obj);   return; }
			if (obj is decimal) { writer.Write ((decimal) obj); return; }
			if (obj is char)   { writer.Write (obj.ToString ()); return; }

			if (obj is Enum) {
				writer.Write (Convert.ToInt64 (obj, CultureInfo.InvariantCulture));
				return;
			}

			if (obj_type.IsPrimitive) {
				writer.Write (Convert.ToDecimal (obj, CultureInfo.InvariantCulture));
				return;
			}

			if (obj is IDictionary) {
				writer.WriteObjectStart ();
				foreach (DictionaryEntry entry in (IDictionary) obj) {
					writer.WritePropertyName (Convert.ToString (entry.Key, CultureInfo.InvariantCulture));
					WriteValue (entry.Value, writer, depth + 1);
				}
				writer.WriteObjectEnd ();
				return;
			}

			if (obj is IList) {
				writer.WriteArrayStart ();
				foreach (object item in (IList) obj)
					WriteValue (item, writer, depth + 1);
				writer.WriteArrayEnd ();
				return;
			}

			writer.WriteObjectStart ();
			foreach (PropertyMetadata data in GetExportMembers (obj_type)) {
				object value = data.IsField ?
					((FieldInfo) data.Info).GetValue (obj) :
					((PropertyInfo) data.Info).GetValue (obj, null);
				writer.WritePropertyName (data.Info.Name);
				WriteValue (value, writer, depth + 1);
			}
			writer.WriteObjectEnd ();
		}
		#endregion
	}
}
