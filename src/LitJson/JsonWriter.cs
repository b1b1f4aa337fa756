using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;


namespace LitJson
{
	/// <summary>
	/// Writes compact JSON into a StringBuilder. Commas are placed automatically; a value inside
	/// an object must follow WritePropertyName. Write (string, false) inserts text that is already
	/// JSON as it is.
	/// </summary>
	public class JsonWriter
	{
		// One open object or array: its kind, whether it already holds an item, and (for
		// objects) whether a property name waits for its value.
		private class Context
		{
			public Condition Kind;
			public bool      HasItems;
			public bool      ExpectingValue;
		}

		private StringBuilder  sb;
		private Stack<Context> contexts = new Stack<Context> ();
		private bool           top_value_written;


		public JsonWriter () : this (new StringBuilder ())
		{
		}

		public JsonWriter (StringBuilder sb)
		{
			if (sb == null)
				throw new ArgumentNullException ("sb");
			this.sb = sb;
		}


		public override string ToString ()
		{
			return sb.ToString ();
		}

		/// <summary>
		/// Checks that the next item may be written here: Condition.Property for a property name,
		/// Condition.Value for a value. Places the comma when needed.
		/// </summary>
		private void DoValidation (Condition cond)
		{
			if (contexts.Count == 0) {
				if (cond == Condition.Property)
					throw new JsonException ("A property name can only be written inside an object");
				if (top_value_written)
					throw new JsonException ("Only one top-level value can be written");
				return;
			}

			Context ctx = contexts.Peek ();

			if (ctx.Kind == Condition.InObject) {
				if (cond == Condition.Property) {
					if (ctx.ExpectingValue)
						throw new JsonException ("A value was expected after the property name");
					if (ctx.HasItems)
						sb.Append (',');
					ctx.HasItems = true;
					ctx.ExpectingValue = true;
				} else {
					if (! ctx.ExpectingValue)
						throw new JsonException ("A value inside an object needs a property name first");
					ctx.ExpectingValue = false;
				}
				return;
			}

			if (cond == Condition.Property)
				throw new JsonException ("A property name cannot be written inside an array");
			if (ctx.HasItems)
				sb.Append (',');
			ctx.HasItems = true;
		}

		private void ValueWritten ()
		{
			if (contexts.Count == 0)
				top_value_written = true;
		}

		private void WriteValueText (string text)
		{
			DoValidation (Condition.Value);
			sb.Append (text);
			ValueWritten ();
		}

		private void WriteQuoted (string str)
		{
			sb.Append ('"');
			foreach (char c in str) {
				switch (c) {
				case '"':  sb.Append ("\\\""); break;
				case '\\': sb.Append ("\\\\"); break;
				case '\n': sb.Append ("\\n");  break;
				case '\r': sb.Append ("\\r");  break;
				case '\t': sb.Append ("\\t");  break;
				case '\b': sb.Append ("\\b");  break;
				case '\f': sb.Append ("\\f");  break;
				default:
					if (c < ' ')
						sb.Append ("\\u").Append (((int) c).ToString ("x4"));
					else
						sb.Append (c);
					break;
				}
			}
			sb.Append ('"');
		}

		// Real numbers keep a decimal point so that they read back as real numbers.
		private static string RealText (string text)
		{
			if (text.IndexOfAny (new char[] { '.', 'E', 'e', 'N', 'I' }) < 0)
				text += ".0";
			return text;
		}


		public void WriteObjectStart ()
		{
			DoValidation (Condition.Value);
			sb.Append ('{');
			Context ctx = new Context ();
			ctx.Kind = Condition.InObject;
			contexts.Push (ctx);
		}

		public void WriteObjectEnd ()
		{
			if (contexts.Count == 0 || contexts.Peek ().Kind != Condition.InObject)
				throw new JsonException ("No object to close");
			if (contexts.Peek ().ExpectingValue)
				throw new JsonException ("The last property has no value");
			contexts.Pop ();
			sb.Append ('}');
			ValueWritten ();
		}

		public void WriteArrayStart ()
		{
			DoValidation (Condition.Value);
			sb.Append ('[');
			Context ctx = new Context ();
			ctx.Kind = Condition.InArray;
			contexts.Push (ctx);
		}

		public void WriteArrayEnd ()
		{
			if (contexts.Count == 0 || contexts.Peek ().Kind != Condition.InArray)
				throw new JsonException ("No array to close");
			contexts.Pop ();
			sb.Append (']');
			ValueWritten ();
		}

		public void WritePropertyName (string property_name)
		{
			DoValidation (Condition.Property);
			WriteQuoted (property_name);
			sb.Append (':');
		}

		public void Write (bool boolean)
		{
			WriteValueText (boolean ? "true" : "false");
		}

		public void Write (decimal number)
		{
			WriteValueText (number.ToString (CultureInfo.InvariantCulture));
		}

		public void Write (double number)
		{
			WriteValueText (RealText (number.ToString ("R", CultureInfo.InvariantCulture)));
		}

		public void Write (float number)
		{
			WriteValueText (RealText (number.ToString ("R", CultureInfo.InvariantCulture)));
		}

		public void Write (int number)
		{
			WriteValueText (number.ToString (CultureInfo.InvariantCulture));
		}

		public void Write (long number)
		{
			WriteValueText (number.ToString (CultureInfo.InvariantCulture));
		}

		public void Write (string str)
		{
			Write (str, true);
		}

		/// <summary>
		/// quoted true: str is written as a JSON string. quoted false: str is JSON text already
		/// (an object, a number, ...) and goes in unchanged. A null str is written as null.
		/// </summary>
		public void Write (string str, bool quoted)
		{
			DoValidation (Condition.Value);
			if (str == null)
				sb.Append ("null");
			else if (quoted)
				WriteQuoted (str);
			else
				sb.Append (str);
			ValueWritten ();
		}
	}
}
