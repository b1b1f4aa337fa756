using UnityEngine;
using System.Collections;

/// <summary>
/// Plain downloads outside the game server (e.g. the Facebook profile picture). Lives on its own
/// object that survives scene loads, so a download goes on when the scene changes.
/// </summary>
public class http : MonoBehaviour
{
	private static http instance = null;

	public static http getInstance()
	{
		if( instance == null )
		{
			GameObject go = new GameObject( "http" );
			DontDestroyOnLoad( go );
			instance = go.AddComponent<http>();
		}
		return instance;
	}

	void OnDestroy()
	{
		if( instance == this )
			instance = null;
	}

	/// <summary>
	/// Downloads the url; onDone gets the finished request (its texture), onError (may be null)
	/// the failed one.
	/// </summary>
	public void GetTexture( string url, NetworkCallback onDone, NetworkErrorCallback onError )
	{
		StartCoroutine( download( url, onDone, onError ) );
	}

	private IEnumerator download( string url, NetworkCallback onDone, NetworkErrorCallback onError )
	{
		WWW www = new WWW( url );
		yield return www;
		if( string.IsNullOrEmpty( www.error ) )
		{
			if( onDone != null )
				onDone( www );
		}
		else
		{
			if( Client.debug ) Debug.Log( "http: " + url + " " + www.error );
			if( onError != null )
				onError( www );
		}
	}
}
