using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;


namespace LitJson
{
	/// <summary>
	/// Reads JSON one JsonToken at a time. After Read returns true, Token holds the kind and Value
	/// the property name or the primitive value (int, long or double for numbers, string, bool;
	/// null for structural tokens and Null). Read returns false at the end of the text.
	/// </summary>
	public class JsonReader
	{
		// What the next token may be, given the tokens read so far.
		private enum Expect
		{
			Value,            // any value
			ValueOrArrayEnd,  // right after '['
			NameOrObjectEnd,  // right after '{'
			Name,             // after ',' inside an object
			CommaOrEnd,       // after a complete value
			Done              // the top value is complete
		}

		private Lexer           lexer;
		private TextReader      text_reader;
		private Stack<Condition> containers = new Stack<Condition> ();
		private Expect          expect = Expect.Value;
		private bool            end_of_json;
		private JsonToken       token = JsonToken.None;
		private object          token_value;


		public bool EndOfJson {
			get { return end_of_json; }
		}

		public JsonToken Token {
			get { return token; }
		}

		public object Value {
			get { return token_value; }
		}


		public JsonReader (string json_text) : this (new StringReader (json_text))
		{
		}

		public JsonReader (TextReader reader)
		{
			if (reader == null)
				throw new ArgumentNullException ("reader");

			text_reader = reader;
			lexer = new Lexer (reader);
		}


		public void Close ()
		{
			end_of_json = true;
			text_reader.Close ();
		}

		private JsonException Error (string what)
		{
			return new JsonException (String.Format ("Invalid JSON at character {0}: {1}",
			                                         lexer.Position, what));
		}

		public bool Read ()
		{
			if (end_of_json)
				return false;

			token_value = null;

			while (true) {
				if (! lexer.NextToken ()) {
					// An empty text reads as no value at all.
					if (containers.Count > 0 || (expect != Expect.Done && token != JsonToken.None))
						throw Error ("unexpected end of text");
					end_of_json = true;
					token = JsonToken.None;
					return false;
				}

				ParserToken t = lexer.Token;
				char c = lexer.CharValue;

				switch (expect) {
				case Expect.Done:
					throw Error ("text after the end of the JSON value");

				case Expect.CommaOrEnd:
					if (t != ParserToken.Char)
						throw Error ("',' or end of container expected");
					if (c == ',') {
						expect = containers.Peek () == Condition.InObject ?
							Expect.Name : Expect.Value;
						continue;
					}
					if (c == '}' && containers.Peek () == Condition.InObject) {
						CloseContainer (JsonToken.ObjectEnd);
						return true;
					}
					if (c == ']' && containers.Peek () == Condition.InArray) {
						CloseContainer (JsonToken.ArrayEnd);
						return true;
					}
					throw Error ("unexpected '" + c + "'");

				case Expect.NameOrObjectEnd:
				case Expect.Name:
					if (t == ParserToken.Char && c == '}' && expect == Expect.NameOrObjectEnd) {
						CloseContainer (JsonToken.ObjectEnd);
						return true;
					}
					if (t != ParserToken.CharSeq)
						throw Error ("property name expected");
					token = JsonToken.PropertyName;
					token_value = lexer.StringValue;
					if (! lexer.NextToken () || lexer.Token != ParserToken.Char ||
					    lexer.CharValue != ':')
						throw Error ("':' expected");
					expect = Expect.Value;
					return true;

				default:
					if (t == ParserToken.Char && c == ']' && expect == Expect.ValueOrArrayEnd) {
						CloseContainer (JsonToken.ArrayEnd);
						return true;
					}
					ReadValueToken (t, c);
					return true;
				}
			}
		}

		private void ReadValueToken (ParserToken t, char c)
		{
			switch (t) {
			case ParserToken.Char:
				if (c == '{') {
					containers.Push (Condition.InObject);
					token = JsonToken.ObjectStart;
					expect = Expect.NameOrObjectEnd;
					return;
				}
				if (c == '[') {
					containers.Push (Condition.InArray);
					token = JsonToken.ArrayStart;
					expect = Expect.ValueOrArrayEnd;
					return;
				}
				throw Error ("value expected, found '" + c + "'");

			case ParserToken.CharSeq:
				token = JsonToken.String;
				token_value = lexer.StringValue;
				break;

			case ParserToken.Number:
				SetNumber (lexer.StringValue);
				break;

			case ParserToken.True:
			case ParserToken.False:
				token = JsonToken.Boolean;
				token_value = t == ParserToken.True;
				break;

			case ParserToken.Null:
				token = JsonToken.Null;
				break;

			default:
				throw Error ("value expected");
			}

			AfterValue ();
		}

		private void SetNumber (string text)
		{
			int    n_int;
			long   n_long;

			if (text.IndexOfAny (new char[] { '.', 'e', 'E' }) < 0) {
				if (Int32.TryParse (text, NumberStyles.Integer, CultureInfo.InvariantCulture,
				                    out n_int)) {
					token = JsonToken.Int;
					token_value = n_int;
					return;
				}
				if (Int64.TryParse (text, NumberStyles.Integer, CultureInfo.InvariantCulture,
				                    out n_long)) {
					token = JsonToken.Long;
					token_value = n_long;
					return;
				}
			}

			token = JsonToken.Double;
			token_value = Double.Parse (text, NumberStyles.Float, CultureInfo.InvariantCulture);
		}

		private void CloseContainer (JsonToken end_token)
		{
			containers.Pop ();
			token = end_token;
			AfterValue ();
		}

		private void AfterValue ()
		{
			expect = containers.Count == 0 ? Expect.Done : Expect.CommaOrEnd;
		}
	}
}
