using viewer.model;

/// <summary>
/// The local track catalogue. The server sends only a track's id (and numbers); the image and the
/// scene of a track come from here. Names are Translate keys, images sit under
/// Textures/CircuitAndMaps/. Track 0 is the tutorial track (europe map), 1-4 are on the europe map,
/// 5-7 on the south america map. Lengths in metres.
/// </summary>
public static class Tracks
{
	/// <summary>
	/// A new MTrack each call, so a caller may change its copy. An id not in the catalogue gets
	/// the race track's image and scene under its own id.
	/// </summary>
	public static MTrack getTrackById( int id )
	{
		switch( id )
		{
		case 0: return new MTrack( 0, "track.tutorial.name", 2100f, 35, 2, "track_tutorial", 40, MenuScenesManager.Scene.tutorialQuickRace );
		case 1: return new MTrack( 1, "track.rome.name", 4200f, 55, 3, "track_rome", 40, MenuScenesManager.Scene.gpofrome );
		case 2: return new MTrack( 2, "track.london.name", 3900f, 45, 3, "track_london", 38, MenuScenesManager.Scene.gpofrome );
		case 3: return new MTrack( 3, "track.paris.name", 4400f, 60, 4, "track_paris", 42, MenuScenesManager.Scene.gpofrome );
		case 4: return new MTrack( 4, "track.berlin.name", 5000f, 40, 4, "track_berlin", 44, MenuScenesManager.Scene.gpofrome );
		case 5: return new MTrack( 5, "track.rio.name", 4600f, 65, 4, "track_rio", 43, MenuScenesManager.Scene.gpofrome );
		case 6: return new MTrack( 6, "track.buenosaires.name", 4300f, 50, 5, "track_buenosaires", 41, MenuScenesManager.Scene.gpofrome );
		case 7: return new MTrack( 7, "track.saopaulo.name", 4800f, 70, 5, "track_saopaulo", 45, MenuScenesManager.Scene.gpofrome );
		default: return new MTrack( id, "track.unknown.name", 4000f, 50, 3, "track_rome", 40, MenuScenesManager.Scene.gpofrome );
		}
	}
}
