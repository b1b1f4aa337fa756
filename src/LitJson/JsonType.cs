namespace LitJson
{
	/// <summary>
	/// Kinds a JSON value can hold: None, Object, Array, String, four number kinds and Boolean.
	/// </summary>
	public enum JsonType
	{
		None,
		
		Object,
		Array,
		String,
		
		Int,
		Long,
		Double,
		Float,
		
		Boolean
	}
}
