/*
 * Interface for a JSON value that can also act as a list, a dictionary and an ordered dictionary.
 * Implementers report the value's kind through the Is flags and GetJsonType. They read and replace
 * the value through typed Get and Set pairs. They serialize it with ToJson, either returned as a
 * string or written to a JsonWriter.
 */
using System.Collections;
using System.Collections.Specialized;


namespace LitJson
{
	public interface IJsonWrapper : IList, ICollection, IDictionary,
	                                IEnumerable, IOrderedDictionary
	{
		bool IsArray { get; }
		bool IsBoolean { get; }
		bool IsDouble { get; }
		bool IsFloat { get; }
		bool IsInt { get; }
		bool IsLong { get; }
		bool IsObject { get; }
		bool IsString { get; }


		bool   GetBoolean ();
		double GetDouble  ();
		float  GetFloat   ();
		int    GetInt     ();
		JsonType GetJsonType ();
		long   GetLong    ();
		string GetString  ();

		void SetBoolean  (bool val);
		void SetDouble   (double val);
		void SetFloat    (float val);
		void SetInt      (int val);
		void SetJsonType (JsonType type);
		void SetLong     (long val);
		void SetString   (string val);

		string ToJson ();
		void   ToJson (JsonWriter writer);
	}
}
