using UnityEngine;

/// <summary>
/// A track on the selection map. Clicking it selects the track (clicking it again clears the
/// choice); its glow shows while it is the selected one.
/// </summary>
public class TrackSelectionButton : MonoBehaviour
{
	public static TrackSelectionButton previousButton = null;

	public int trackId;
	public GameObject glow;

	private bool clicked = false;

	public TrackSelectionButton setClicked( bool c )
	{
		clicked = c;
		return this;
	}

	public void refreshGlow()
	{
		if( glow != null )
			glow.SetActive( clicked );
	}

	void OnClick()
	{
		SoundManager.playFX( soundFX.buttonStandard );

		if( previousButton != null && previousButton != this )
			previousButton.setClicked( false ).refreshGlow();
		previousButton = this;

		LevelSelectionManager.getInstance().setCurrentTrack( trackId );
		setClicked( LevelSelectionManager.getInstance().currentSelectedTrack == trackId ).refreshGlow();
	}

	void OnDestroy()
	{
		if( previousButton == this )
			previousButton = null;
	}
}
