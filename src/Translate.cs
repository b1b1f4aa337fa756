using UnityEngine;
using System.Collections.Generic;
using System.Text.Json;

/// <summary>
/// The game's texts by key, read once from Resources/strings (a JSON object of key to text).
/// </summary>
public static class Translate
{
	private static Dictionary<string, string> strings = null;

	/// <summary>
	/// The text of key with every {name} replaced by vars[name]. An unknown key gives the key
	/// itself, so text that is already translated passes through. valuesInText is set by the
	/// callers whose values are numbers or times; the replacement is the same.
	/// </summary>
	public static string l( string key, Dictionary<string, string> vars = null, bool valuesInText = false )
	{
		if( key == null )
			return string.Empty;

		string text;
		if( !getStrings().TryGetValue( key, out text ) )
			text = key;

		if( vars != null )
		{
			foreach( KeyValuePair<string, string> v in vars )
				text = text.Replace( "{" + v.Key + "}", v.Value );
		}
		return text;
	}

	private static Dictionary<string, string> getStrings()
	{
		if( strings == null )
		{
			TextAsset asset = Resources.Load( "strings" ) as TextAsset;
			// Without the file every key stands for itself; it is looked for again next time.
			if( asset == null )
				return new Dictionary<string, string>();
			strings = JsonSerializer.Deserialize<Dictionary<string, string>>( asset.text );
		}
		return strings;
	}
}
