/*
 * Holds one JSON value tagged by type; only the inst_ fields that match the tag mean anything, and
 * every getter checks the tag before reading them. Each setter goes through SetJsonType, which
 * drops the array or object storage when the kind changes. An object keeps a dictionary for lookup
 * and object_keys for order, and SetProperty, RemoveProperty and the Clear and Insert paths update
 * both together. JsonMapper builds trees through the IJsonWrapper setters and the IList and
 * IDictionary members, and WriteData walks them back out through a JsonWriter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;


namespace LitJson
{
	/// <summary>
	/// A JSON value of any kind: object (keys kept in order), array, string, number or boolean.
	/// A JSON null inside an object or array is held as a null entry. ToString gives a primitive's
	/// value as text and an object's or array's JSON.
	/// </summary>
	public class JsonData : IJsonWrapper
	{
		/// <summary>
		/// None until a constructor, a setter or a first use as an object or array sets a kind;
		/// JsonMapper.ReadValue treats a None value like a JSON null.
		/// </summary>
		private JsonType type = JsonType.None;

		/// <summary>
		/// Changing the kind does not clear these slots, so stale values can remain here, but they
		/// are never read because each getter checks type first.
		/// </summary>
		private bool     inst_boolean;
		private double   inst_double;
		private float    inst_float;
		private int      inst_int;
		private long     inst_long;
		private string   inst_string;

		/// <summary>
		/// inst_array is non-null only while type is Array, and inst_object and object_keys only
		/// while it is Object; SetJsonType keeps these pairings.
		/// </summary>
		private List<JsonData>               inst_array;
		private Dictionary<string, JsonData> inst_object;
		/// <summary>
		/// Keeps insertion order, so {"b":1,"a":2} is written back with b first.
		/// </summary>
		private List<string>                 object_keys;


		/// <summary>
		/// Stays None; the first keyed access turns it into an object and the first indexed or list
		/// access into an array, through EnsureObject and EnsureArray.
		/// </summary>
		public JsonData ()
		{
		}

		public JsonData (bool boolean)
		{
			SetBoolean (boolean);
		}

		public JsonData (double number)
		{
			SetDouble (number);
		}

		public JsonData (float number)
		{
			SetFloat (number);
		}

		public JsonData (int number)
		{
			SetInt (number);
		}

		public JsonData (long number)
		{
			SetLong (number);
		}

		public JsonData (string str)
		{
			SetString (str);
		}


		#region Kind
		public bool IsArray   { get { return type == JsonType.Array; } }
		public bool IsBoolean { get { return type == JsonType.Boolean; } }
		public bool IsDouble  { get { return type == JsonType.Double; } }
		public bool IsFloat   { get { return type == JsonType.Float; } }
		public bool IsInt     { get { return type == JsonType.Int; } }
		public bool IsLong    { get { return type == JsonType.Long; } }
		public bool IsObject  { get { return type == JsonType.Object; } }
		public bool IsString  { get { return type == JsonType.String; } }

		public JsonType GetJsonType ()
		{
			return type;
		}

		/// <summary>
		/// Turns this value into an empty one of the given kind.
		/// </summary>
		public void SetJsonType (JsonType type)
		{
			// Returning early on the same kind keeps existing children: SetJsonType(Object) on an
			// object with three properties leaves all three in place.
			if (this.type == type)
				return;

			// Any real change of kind discards the containers, so turning an object into a string
			// drops its properties.
			inst_array = null;
			inst_object = null;
			object_keys = null;

			if (type == JsonType.Array)
				inst_array = new List<JsonData> ();
			else if (type == JsonType.Object) {
				inst_object = new Dictionary<string, JsonData> ();
				object_keys = new List<string> ();
			}

			this.type = type;
		}
		#endregion


		#region Primitive values
		public bool GetBoolean ()
		{
			if (type != JsonType.Boolean)
				throw new InvalidCastException ("JsonData instance doesn't hold a boolean");
			return inst_boolean;
		}

		/// <summary>
		/// Widens any numeric kind to double, so an Int 3 gives 3.0; a string or boolean throws.
		/// </summary>
		public double GetDouble ()
		{
			if (type == JsonType.Double)
				return inst_double;
			if (type == JsonType.Float)
				return inst_float;
			if (type == JsonType.Int)
				return inst_int;
			if (type == JsonType.Long)
				return inst_long;
			throw new InvalidCastException ("JsonData instance doesn't hold a number");
		}

		public float GetFloat ()
		{
			if (type == JsonType.Float)
				return inst_float;
			// Every other numeric kind goes through GetDouble and then narrows, so Int 7 becomes
			// 7.0 and then 7f.
			return (float) GetDouble ();
		}

		public int GetInt ()
		{
			// Strict: a Long or a Double throws here, even when it holds a whole number such as
			// 5.0.
			if (type != JsonType.Int)
				throw new InvalidCastException ("JsonData instance doesn't hold an int");
			return inst_int;
		}

		public long GetLong ()
		{
			// Accepts Int as well as Long, but a Double still throws.
			if (type == JsonType.Long)
				return inst_long;
			if (type == JsonType.Int)
				return inst_int;
			throw new InvalidCastException ("JsonData instance doesn't hold a long");
		}

		public string GetString ()
		{
			if (type != JsonType.String)
				throw new InvalidCastException ("JsonData instance doesn't hold a string");
			return inst_string;
		}

		public void SetBoolean (bool val)
		{
			SetJsonType (JsonType.Boolean);
			inst_boolean = val;
		}

		public void SetDouble (double val)
		{
			SetJsonType (JsonType.Double);
			inst_double = val;
		}

		public void SetFloat (float val)
		{
			SetJsonType (JsonType.Float);
			inst_float = val;
		}

		public void SetInt (int val)
		{
			SetJsonType (JsonType.Int);
			inst_int = val;
		}

		public void SetLong (long val)
		{
			SetJsonType (JsonType.Long);
			inst_long = val;
		}

		public void SetString (string val)
		{
			SetJsonType (JsonType.String);
			inst_string = val;
		}

		/// <summary>
		/// The held primitive as a boxed CLR value (bool, double, float, int, long, string).
		/// </summary>
		internal object GetPrimitive ()
		{
			// Array, Object and None fall through to null; ReadValue calls this only for primitive
			// kinds.
			switch (type) {
			case JsonType.Boolean: return inst_boolean;
			case JsonType.Double:  return inst_double;
			case JsonType.Float:   return inst_float;
			case JsonType.Int:     return inst_int;
			case JsonType.Long:    return inst_long;
			case JsonType.String:  return inst_string;
			}
			return null;
		}

		/// <summary>
		/// The casts only call the Get methods, so they throw under the same rules.
		/// </summary>
		public static explicit operator bool (JsonData data)
		{
			return data.GetBoolean ();
		}

		public static explicit operator double (JsonData data)
		{
			return data.GetDouble ();
		}

		public static explicit operator float (JsonData data)
		{
			return data.GetFloat ();
		}

		public static explicit operator int (JsonData data)
		{
			return data.GetInt ();
		}

		public static explicit operator long (JsonData data)
		{
			return data.GetLong ();
		}

		public static explicit operator string (JsonData data)
		{
			return data.GetString ();
		}
		#endregion


		#region Objects and arrays
		private Dictionary<string, JsonData> EnsureObject ()
		{
			// A None value becomes an empty object, so reading data["x"] on a fresh JsonData makes
			// it an object and then throws KeyNotFoundException; any other kind throws
			// InvalidOperationException.
			if (type == JsonType.None)
				SetJsonType (JsonType.Object);
			if (type != JsonType.Object)
				throw new InvalidOperationException ("JsonData instance is not an object");
			return inst_object;
		}

		private List<JsonData> EnsureArray ()
		{
			if (type == JsonType.None)
				SetJsonType (JsonType.Array);
			if (type != JsonType.Array)
				throw new InvalidOperationException ("JsonData instance is not an array");
			return inst_array;
		}

		/// <summary>
		/// A key is added to the order only once, so setting a, then b, then a again keeps the
		/// order a, b and only replaces a's value.
		/// </summary>
		private void SetProperty (string key, JsonData value)
		{
			Dictionary<string, JsonData> obj = EnsureObject ();
			if (! obj.ContainsKey (key))
				object_keys.Add (key);
			obj[key] = value;
		}

		private void RemoveProperty (string key)
		{
			// The order list is touched only when the dictionary really held the key.
			if (EnsureObject ().Remove (key))
				object_keys.Remove (key);
		}

		private static JsonData ToJsonData (object obj)
		{
			// A null stays null and is stored as a JSON null entry; a JsonData is stored as the
			// same instance. Any other type, such as decimal or char, throws ArgumentException.
			if (obj == null || obj is JsonData)
				return (JsonData) obj;
			if (obj is bool)   return new JsonData ((bool) obj);
			if (obj is double) return new JsonData ((double) obj);
			if (obj is float)  return new JsonData ((float) obj);
			if (obj is int)    return new JsonData ((int) obj);
			if (obj is long)   return new JsonData ((long) obj);
			if (obj is string) return new JsonData ((string) obj);
			throw new ArgumentException ("Unable to wrap the given object with JsonData");
		}

		/// <summary>
		/// The number of items of an array or properties of an object.
		/// </summary>
		public int Count {
			get {
				// A primitive or None value throws instead of returning 0.
				if (type == JsonType.Array)
					return inst_array.Count;
				if (type == JsonType.Object)
					return inst_object.Count;
				throw new InvalidOperationException ("JsonData instance is not an object or array");
			}
		}

		/// <summary>
		/// A property of an object; reading a missing key throws KeyNotFoundException.
		/// </summary>
		public JsonData this[string prop_name] {
			get { return EnsureObject ()[prop_name]; }
			set { SetProperty (prop_name, value); }
		}

		/// <summary>
		/// An item of an array, or the value of an object's property at that position.
		/// </summary>
		public JsonData this[int index] {
			get {
				// On an object the index is a position in key order, so for {"b":1,"a":2} this[0]
				// is the value of "b".
				if (type == JsonType.Object)
					return inst_object[object_keys[index]];
				return EnsureArray ()[index];
			}
			set {
				if (type == JsonType.Object)
					inst_object[object_keys[index]] = value;
				else
					EnsureArray ()[index] = value;
			}
		}
		#endregion


		#region ICollection, IList
		int ICollection.Count {
			get { return Count; }
		}

		bool ICollection.IsSynchronized {
			get { return false; }
		}

		object ICollection.SyncRoot {
			get { return this; }
		}

		/// <summary>
		/// An object copies one DictionaryEntry per key in key order; an array copies its items.
		/// </summary>
		void ICollection.CopyTo (Array array, int index)
		{
			if (type == JsonType.Object) {
				foreach (string key in object_keys)
					array.SetValue (new DictionaryEntry (key, inst_object[key]), index++);
			} else
				((ICollection) EnsureArray ()).CopyTo (array, index);
		}

		bool IList.IsFixedSize {
			get { return false; }
		}

		bool IList.IsReadOnly {
			get { return false; }
		}

		object IList.this[int index] {
			get { return this[index]; }
			// Plain CLR values are wrapped through ToJsonData before they are stored.
			set { this[index] = ToJsonData (value); }
		}

		int IList.Add (object value)
		{
			// A None value becomes an array here; the result is the index of the new item, its
			// count minus one.
			List<JsonData> list = EnsureArray ();
			list.Add (ToJsonData (value));
			return list.Count - 1;
		}

		void IList.Clear ()
		{
			if (type == JsonType.Object) {
				inst_object.Clear ();
				object_keys.Clear ();
			} else
				EnsureArray ().Clear ();
		}

		bool IList.Contains (object value)
		{
			return EnsureArray ().Contains (ToJsonData (value));
		}

		int IList.IndexOf (object value)
		{
			return EnsureArray ().IndexOf (ToJsonData (value));
		}

		void IList.Insert (int index, object value)
		{
			EnsureArray ().Insert (index, ToJsonData (value));
		}

		void IList.Remove (object value)
		{
			EnsureArray ().Remove (ToJsonData (value));
		}

		void IList.RemoveAt (int index)
		{
			// On an object the index picks the key by position and removes that property.
			if (type == JsonType.Object)
				RemoveProperty (object_keys[index]);
			else
				EnsureArray ().RemoveAt (index);
		}
		#endregion


		#region IDictionary, IOrderedDictionary
		bool IDictionary.IsFixedSize {
			get { return false; }
		}

		bool IDictionary.IsReadOnly {
			get { return false; }
		}

		ICollection IDictionary.Keys {
			get {
				EnsureObject ();
				// Returns a copy, so changing it does not change the object's keys.
				return new List<string> (object_keys);
			}
		}

		ICollection IDictionary.Values {
			get {
				Dictionary<string, JsonData> obj = EnsureObject ();
				List<JsonData> values = new List<JsonData> ();
				foreach (string key in object_keys)
					values.Add (obj[key]);
				return values;
			}
		}

		object IDictionary.this[object key] {
			get {
				JsonData value;
				// Unlike the string indexer, a missing key gives null here, the same result as a
				// key that holds a JSON null.
				EnsureObject ().TryGetValue ((string) key, out value);
				return value;
			}
			// Goes through SetProperty, so a new key is appended and an existing one keeps its
			// position.
			set { SetProperty ((string) key, ToJsonData (value)); }
		}

		object IOrderedDictionary.this[int index] {
			get { return this[index]; }
			set { this[index] = ToJsonData (value); }
		}

		void IDictionary.Add (object key, object value)
		{
			// Unlike the setter, Add refuses a key that already exists.
			if (EnsureObject ().ContainsKey ((string) key))
				throw new ArgumentException ("An item with the same key has already been added");
			SetProperty ((string) key, ToJsonData (value));
		}

		void IDictionary.Clear ()
		{
			EnsureObject ().Clear ();
			object_keys.Clear ();
		}

		bool IDictionary.Contains (object key)
		{
			return EnsureObject ().ContainsKey ((string) key);
		}

		void IDictionary.Remove (object key)
		{
			RemoveProperty ((string) key);
		}

		void IOrderedDictionary.Insert (int index, object key, object value)
		{
			string name = (string) key;
			// Removing the key first moves it rather than listing it twice: with keys a, b, c,
			// inserting c at 0 removes it, leaving a, b, and then gives c, a, b.
			RemoveProperty (name);
			EnsureObject ()[name] = ToJsonData (value);
			object_keys.Insert (index, name);
		}

		void IOrderedDictionary.RemoveAt (int index)
		{
			// Calling EnsureObject first makes an array or primitive throw
			// InvalidOperationException instead of failing on a null object_keys.
			EnsureObject ();
			RemoveProperty (object_keys[index]);
		}

		IDictionaryEnumerator IDictionary.GetEnumerator ()
		{
			return ((IOrderedDictionary) this).GetEnumerator ();
		}

		IDictionaryEnumerator IOrderedDictionary.GetEnumerator ()
		{
			EnsureObject ();
			// The entries are copied into a separate list, so the enumerator keeps walking that
			// copy even if the object changes meanwhile.
			List<DictionaryEntry> entries = new List<DictionaryEntry> ();
			foreach (string key in object_keys)
				entries.Add (new DictionaryEntry (key, inst_object[key]));
			return new EntryEnumerator (entries);
		}

		IEnumerator IEnumerable.GetEnumerator ()
		{
			// An object enumerates DictionaryEntry pairs in key order; any other kind is treated
			// as an array, so None becomes an empty array and a primitive throws.
			if (type == JsonType.Object)
				return ((IOrderedDictionary) this).GetEnumerator ();
			return EnsureArray ().GetEnumerator ();
		}

		// Walks a snapshot of an object's entries in key order.
		private class EntryEnumerator : IDictionaryEnumerator
		{
			private List<DictionaryEntry> entries;
			/// <summary>
			/// Starts before the first entry, so Current is valid only after MoveNext has returned
			/// true.
			/// </summary>
			private int                   pos = -1;

			public EntryEnumerator (List<DictionaryEntry> entries)
			{
				this.entries = entries;
			}

			public object Current {
				get { return entries[pos]; }
			}

			public DictionaryEntry Entry {
				get { return entries[pos]; }
			}

			public object Key {
				get { return entries[pos].Key; }
			}

			public object Value {
				get { return entries[pos].Value; }
			}

			public bool MoveNext ()
			{
				return ++pos < entries.Count;
			}

			public void Reset ()
			{
				pos = -1;
			}
		}
		#endregion


		#region JSON text
		public string ToJson ()
		{
			JsonWriter writer = new JsonWriter ();
			ToJson (writer);
			return writer.ToString ();
		}

		public void ToJson (JsonWriter writer)
		{
			WriteData (this, writer);
		}

		private static void WriteData (JsonData data, JsonWriter writer)
		{
			// Null children, which stand for JSON nulls, are written as null.
			if (data == null) {
				writer.Write (null, false);
				return;
			}

			switch (data.type) {
			case JsonType.Object:
				writer.WriteObjectStart ();
				// Properties are written in object_keys order, which is their insertion order.
				foreach (string key in data.object_keys) {
					writer.WritePropertyName (key);
					WriteData (data.inst_object[key], writer);
				}
				writer.WriteObjectEnd ();
				break;

			case JsonType.Array:
				writer.WriteArrayStart ();
				foreach (JsonData item in data.inst_array)
					WriteData (item, writer);
				writer.WriteArrayEnd ();
				break;

			case JsonType.String:  writer.Write (data.inst_string);  break;
			case JsonType.Int:     writer.Write (data.inst_int);     break;
			case JsonType.Long:    writer.Write (data.inst_long);    break;
			case JsonType.Double:  writer.Write (data.inst_double);  break;
			case JsonType.Float:   writer.Write (data.inst_float);   break;
			case JsonType.Boolean: writer.Write (data.inst_boolean); break;

			default:
				// A None value is written as a JSON null.
				writer.Write (null, false);
				break;
			}
		}

		public override string ToString ()
		{
			// Strings come back without quotes; objects and arrays come back as their JSON text.
			switch (type) {
			case JsonType.Object:
			case JsonType.Array:
				return ToJson ();
			case JsonType.String:
				return inst_string;
			case JsonType.Int:
				// Numbers use the invariant culture, so 1.5 is always written as "1.5" and never
				// as "1,5".
				return inst_int.ToString (CultureInfo.InvariantCulture);
			case JsonType.Long:
				return inst_long.ToString (CultureInfo.InvariantCulture);
			case JsonType.Double:
				return inst_double.ToString (CultureInfo.InvariantCulture);
			case JsonType.Float:
				return inst_float.ToString (CultureInfo.InvariantCulture);
			case JsonType.Boolean:
				// Gives "True" or "False" as bool.ToString does, not the lowercase JSON literals.
				return inst_boolean.ToString ();
			}
			// A None value gives an empty string.
			return String.Empty;
		}
		#endregion
	}
}
