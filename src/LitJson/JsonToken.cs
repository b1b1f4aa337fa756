/*
 * Token kinds: None, object and array markers, property names, four number kinds, string, boolean
 * and null.
 */
namespace LitJson
{
	public enum JsonToken
	{
		None,
		
		ObjectStart,
		PropertyName,
		ObjectEnd,
		
		ArrayStart,
		ArrayEnd,
		
		Int,
		Long,
		Double,
		Float,
		
		String,
		
		Boolean,
		
		Null
	}
}
