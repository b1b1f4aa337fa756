namespace LitJson
{
	/// <summary>
	/// Values start above Char.MaxValue, so no parser token equals a single character's code.
	/// </summary>
	internal enum ParserToken
	{
		// Parser Stuff
		None = System.Char.MaxValue + 1,
		Number,
		True,
		False,
		Null,
		CharSeq,
		// Single char
		Char,
		
		// Parser Rules
		Text,
		Object,
		ObjectPrime,
		Pair,
		PairRest,
		Array,
		ArrayPrime,
		Value,
		ValueRest,
		String,
		
		// End of Input
		End,

		// The empty rule
		Epsilon,
	  }
}
