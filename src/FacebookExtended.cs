using System;
using System.Collections;
using System.Collections.Generic;
using Prime31;
using UnityEngine;

/// <summary>
/// The graph client with the two calls the friends lists need: a user's profile picture at a given
/// size, and the friends who also use the app. Answers come through the graph client's requests,
/// so both need an open Facebook session.
/// </summary>
public class FacebookExtended : Facebook
{
	private static FacebookExtended _instance = null;

	public static new FacebookExtended instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new FacebookExtended();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Asks the graph for the picture of fbId (query: the size, e.g. "?width=50&height=50") as
	/// data instead of a redirect, then downloads the url it gives. done gets the texture; it is
	/// not called when the request fails or the user has no picture.
	/// </summary>
	public void fetchProfileImageForUserId(string fbId, Action<Texture2D> done, string query)
	{
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		if (!string.IsNullOrEmpty(query))
		{
			foreach (KeyValuePair<string, string> p in query.parseQueryString())
			{
				parameters[p.Key] = p.Value;
			}
		}
		parameters["redirect"] = "false";

		this.graphRequest(fbId + "/picture", HTTPVerb.GET, parameters, delegate(string error, object result)
		{
			if (error != null)
			{
				Debug.LogWarning("FacebookExtended: picture of " + fbId + ": " + error);
				return;
			}
			string url = string.Empty;
			// {"data": {"url": ...}}; any other shape leaves the url empty.
			try
			{
				url = ((IDictionary)((IDictionary)result)["data"])["url"].ToString();
			}
			catch (Exception)
			{
				url = string.Empty;
			}
			if (string.IsNullOrEmpty(url))
			{
				return;
			}
			http.getInstance().GetTexture(url, new NetworkCallback(delegate(WWW www)
			{
				if (done != null)
				{
					done(www.texture);
				}
			}), null);
		});
	}

	/// <summary>
	/// The friends of the signed-in Facebook user who also use the app: ok gets their ids and
	/// names (same order), without myFbId itself. fail gets the error when there is no session or
	/// the request fails; the caller then logs in and asks again. flag: the only caller passes 0
	/// and no other value is known, so it is not used.
	/// </summary>
	public void GetFBFriendsIdAppUsers(string myFbId, int flag, Action<string[], string[]> ok, Action<string> fail)
	{
		this.graphRequest("me/friends", HTTPVerb.GET, new Dictionary<string, object>(), delegate(string error, object result)
		{
			if (error != null)
			{
				Debug.LogWarning("FacebookExtended: friends: " + error);
				fail(error);
				return;
			}
			List<string> ids = new List<string>();
			List<string> names = new List<string>();
			// {"data": [{"id": ..., "name": ...}, ...]}
			foreach (object f in (IList)((IDictionary)result)["data"])
			{
				IDictionary friend = (IDictionary)f;
				string id = friend["id"].ToString();
				if (id != myFbId)
				{
					ids.Add(id);
					names.Add(friend["name"].ToString());
				}
			}
			ok(ids.ToArray(), names.ToArray());
		});
	}
}
