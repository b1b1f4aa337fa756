using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Base of the tab buttons: in each tab group one button is active. A click (or forceClick)
/// deactivates the group's current button and activates this one.
/// </summary>
public class TabButton : MonoBehaviour
{
	private static Dictionary<string, TabButton> currentButtons = new Dictionary<string, TabButton>();

	protected bool active;
	public string tabGroup = string.Empty;

	public virtual void setActiveButton( bool a )
	{
		active = a;
	}

	/// <summary>
	/// Only records the group's current button.
	/// </summary>
	public static void setCurrentButton( string tabGroup, TabButton b )
	{
		currentButtons[ tabGroup ?? string.Empty ] = b;
	}

	void OnClick()
	{
		SoundManager.playFX( soundFX.buttonStandard );
		forceClick();
	}

	public void forceClick()
	{
		TabButton current;
		if( currentButtons.TryGetValue( tabGroup ?? string.Empty, out current ) && current != null && current != this )
			current.setActiveButton( false );
		setCurrentButton( tabGroup, this );
		setActiveButton( true );
	}

	void OnDestroy()
	{
		TabButton current;
		if( currentButtons.TryGetValue( tabGroup ?? string.Empty, out current ) && current == this )
			currentButtons.Remove( tabGroup ?? string.Empty );
	}
}
