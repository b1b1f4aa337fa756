using System;


namespace LitJson
{
	/// <summary>
	/// Raised for text that is not valid JSON, for writer calls out of order and for values the
	/// mapper cannot place in the target type.
	/// </summary>
	public class JsonException : Exception
	{
		public JsonException (string message) : base (message)
		{
		}

		public JsonException (string message, Exception inner_exception) :
			base (message, inner_exception)
		{
		}
	}
}
