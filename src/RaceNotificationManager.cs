/*
 * Spawns race notifications as children of this object, each named "veh" plus the vehicle id, so a
 * repeat id replaces the old notification and takes over its slot.
 */
using UnityEngine;

public class RaceNotificationManager : FinderBaseClass
{
	
	public GameObject raceNotificationPrefab ;
	int notificationNum =0;
	/// <summary>
	/// Set in Awake, so getInstance returns null before then.
	/// </summary>
	private static RaceNotificationManager instance = null ;
	
	public static RaceNotificationManager getInstance()
	{
		return instance ;
	}
	
	void Awake()
	{
		instance = this ;
		
		// Animation is on only at quality level 2 or higher.
		RaceNotification.AnimationEnabled = QualitySettings.GetQualityLevel() > 1;
	}
	
	public GameObject addNotification(int id, string driverName, float bonus, int behId, bool currentUserDriver)
	{
		Transform t = gameObject.transform.FindChild("veh" + id);
		
		int slot = 0 ;
		// Rises on every call, replacements included; only subNotificationNum lowers it.
		notificationNum++;
		if(t != null)
		{
			slot = t.gameObject.GetComponent<RaceNotification>().goAway();
		}
		else
		{
			slot = notificationNum ;
		}
		GameObject go = NGUITools.AddChild(gameObject, raceNotificationPrefab);
		go.name = "veh" + id;
		go.GetComponent<RaceNotification>().init (driverName, bonus, behId, currentUserDriver).setPosition (slot);
		return go ;
	}
	
	public void subNotificationNum()
	{
		notificationNum--;
	}
}
