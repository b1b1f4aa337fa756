using UnityEngine;
using LitJson;

/// <summary>
/// Teaches LitJson the conversions the mapped classes need: JSON numbers into float, long and
/// double members, and Vector3 (as {"x","y","z"}) for the mini-game steps.
/// </summary>
public static class JsonExtend
{
	private static bool added = false;

	/// <summary>
	/// Registers the importers and exporters; later calls do nothing.
	/// </summary>
	public static void AddExtensions()
	{
		if( added )
			return;
		added = true;

		// A JSON number is read as int, long or double; members may be float, long or double.
		// (The same conversions as the mapper's own, registered here so they do not depend on it.)
		JsonMapper.RegisterImporter<double, float>( input => (float)input );
		JsonMapper.RegisterImporter<int, float>( input => (float)input );
		JsonMapper.RegisterImporter<long, float>( input => (float)input );
		JsonMapper.RegisterImporter<int, long>( input => (long)input );
		JsonMapper.RegisterImporter<int, double>( input => (double)input );
		JsonMapper.RegisterImporter<long, double>( input => (double)input );

		// Only the three coordinates: Vector3's other properties (normalized, ...) would recurse.
		// Reading {"x","y","z"} fills the public fields through the float importers above.
		JsonMapper.RegisterExporter<Vector3>( ( v, writer ) =>
		{
			writer.WriteObjectStart();
			writer.WritePropertyName( "x" );
			writer.Write( v.x );
			writer.WritePropertyName( "y" );
			writer.Write( v.y );
			writer.WritePropertyName( "z" );
			writer.Write( v.z );
			writer.WriteObjectEnd();
		} );
	}
}
