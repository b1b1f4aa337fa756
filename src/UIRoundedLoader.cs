/*
 * Shows loading progress as a sprite's fill amount, which starts empty on Awake.
 */
using UnityEngine;

public class UIRoundedLoader : MonoBehaviour
{

	public UISprite loadingSprite;

	public void Awake(){
		loadingSprite.fillAmount=0;
	}

	public void setProgress(float progress){
		loadingSprite.fillAmount=progress;
	}

}
