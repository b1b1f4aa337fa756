using UnityEngine;

/// <summary>
/// The candidate's stat panel: it turns in about its vertical axis when opened.
/// </summary>
public class RotatingStats : MonoBehaviour
{
	public float closedAngle = 90f;
	public float openAngle = 0f;
	public float time = 0.6f;

	/// <summary>
	/// Turns the panel to its open angle. With fromClosed it first snaps to the closed angle, so
	/// the turn plays again for a new candidate.
	/// </summary>
	public void Open( bool fromClosed )
	{
		iTween.Stop( gameObject );
		Vector3 angles = transform.localEulerAngles;
		if( fromClosed )
			transform.localEulerAngles = new Vector3( angles.x, closedAngle, angles.z );
		iTween.RotateTo( gameObject, iTween.Hash( "rotation", new Vector3( angles.x, openAngle, angles.z ), "time", time, "islocal", true, "easetype", iTween.EaseType.easeOutCirc ) );
	}
}
