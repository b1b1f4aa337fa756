/*
 * Race-scene singleton that fades a background sprite with an NGUI TweenAlpha, borrowing
 * ModalManager's sprite when none is assigned.
 */
using UnityEngine;

public class RaceCameraManager : MonoBehaviour {
	protected static RaceCameraManager instance;
	
	public UISprite bgSprite;
	
	protected float targetOpacity;
	
	public static RaceCameraManager getInstance()
	{
		return instance;
	}
	
	void Awake()
	{
		instance = this;
	}
	
	void Start ()
	{
		if( bgSprite == null )
		{
			if( ModalManager.getInstance() != null )
				bgSprite = ModalManager.getInstance().bgSprite;
		}
	}

	void OnDestroy()
	{
		instance = null;
	}

	public void fadeBackground( float opacity, float time = 2 )
	{
		bgSprite.gameObject.SetActive( true );
		TweenAlpha ta = UITweener.Begin<TweenAlpha>( bgSprite.gameObject, time );
		// Starting from the current alpha lets a new fade take over mid-fade without a jump.
		ta.from = ta.alpha;
		ta.to = opacity;
		ta.callWhenFinished = "OnCompleteFade";
		ta.eventReceiver = this.gameObject;
		targetOpacity = opacity;
	}
	
	public void OnCompleteFade()
	{
		// targetOpacity holds the last requested value, so only a fade that ends at zero hides the
		// sprite.
		if( targetOpacity == 0f )
			bgSprite.gameObject.SetActive( false );
	}	
}
