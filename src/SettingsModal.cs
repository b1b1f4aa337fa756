/*
 * Settings screen for sound toggles and graphics quality. Each sound toggle writes its choice to
 * PlayerPrefs and sets the SoundManager volume at once, ignoring the first callback it receives. A
 * quality choice is only remembered in selectedQuality; SetQuality saves it to a pref after the
 * user confirms a mini modal and then closes both modals, without changing QualitySettings here.
 */
using UnityEngine;
using System.Collections.Generic;

public class SettingsModal : FinderBaseClass {

	public GameObject SFXCheckbox;
	public GameObject MusicCheckbox;
	public UIPopupList QualityPopup;
	private CustomButton qualityButton;
	private int previousQuality;
	private int selectedQuality;
	/// <summary>
	/// Parallel lists indexed by quality level 0 to 3: translated labels and their untranslated
	/// keys.
	/// </summary>
	private List<string> qualitySettingsValue;
	private List<string> qualitySettingsKey;
	
	private bool musicFirstTime = true;
	private bool sfxFirstTime = true;
	private bool qualityFirstTime = true;
	
	// Use this for initialization
	void Awake () {
		qualityButton = this.getGO("Button").GetComponent<CustomButton>();
		
		this.qualitySettingsValue = new List<string>();
		this.qualitySettingsValue.Add(Translate.l("options.graphicsLevel.low"));
		this.qualitySettingsValue.Add(Translate.l("options.graphicsLevel.medium"));
		this.qualitySettingsValue.Add(Translate.l("options.graphicsLevel.high"));
		this.qualitySettingsValue.Add(Translate.l("options.graphicsLevel.vhigh"));
		
		this.qualitySettingsKey = new List<string>();
		this.qualitySettingsKey.Add("options.graphicsLevel.low");
		this.qualitySettingsKey.Add("options.graphicsLevel.medium");
		this.qualitySettingsKey.Add("options.graphicsLevel.high");
		this.qualitySettingsKey.Add("options.graphicsLevel.vhigh");
		
		this.musicFirstTime = true;
		this.sfxFirstTime = true;
		this.qualityFirstTime = true;
		
		this.previousQuality = QualitySettings.GetQualityLevel();
		this.selectedQuality = QualitySettings.GetQualityLevel();
		
		if(QualitySettings.GetQualityLevel()!=-1){
			// The popup is given the key, which findQualityId also accepts.
			this.QualityPopup.value = this.qualitySettingsKey[QualitySettings.GetQualityLevel()];
		}
		
		SFXCheckbox.GetComponent<UIToggle>().value = SoundManager.getInstance().SFXEnabled;
		
		MusicCheckbox.GetComponent<UIToggle>().value = SoundManager.getInstance().MusicEnabled;
	}
	
	public void OnChangeQuality()
	{
		string changedValue = this.QualityPopup.value;
		
		int idSelected=this.findQualityId(changedValue);
		
		// The apply button is disabled while the choice equals the running quality level.
		if(idSelected == QualitySettings.GetQualityLevel()){
			qualityButton.disabled=true;
		}
		else{
			qualityButton.disabled=false;
		}
		
		
		// The first change only updates the button; selectedQuality keeps the Awake value.
		if(this.qualityFirstTime){
			this.qualityFirstTime = false;
			return;
		}
		
		this.selectedQuality = idSelected;
	}
	
	private int findQualityId(string item){
		for(int i=0; i<this.qualitySettingsValue.Count; i++){
			if(this.qualitySettingsValue[i].Equals(item) || this.qualitySettingsKey[i].Equals(item)){
				return i;
			}
		}
		
		// A value matching neither list falls back to level 1.
		return 1;
	}
	
	private void OnActivateMusic(bool activate){
		if(!musicFirstTime){
			// Stores 1 or 0 and sets music volume to 0.6 or 0.
			PlayerPrefs.SetInt(CurrentUserParameters.ppMusicEnabled, activate ? 1 : 0);
			PlayerPrefs.Save();
			SoundManager.setMusicVol(activate ? 0.6f : 0f);
		}
		else{
			musicFirstTime = false;
		}
	}
	
	private void OnActivateSFX(bool activate){
		if(!sfxFirstTime){
			PlayerPrefs.SetInt(CurrentUserParameters.ppSFXEnabled, activate ? 1 : 0);
			PlayerPrefs.Save();
			SoundManager.setSFXVol(activate ? 0.9f : 0f);
		}
		else{
			
			sfxFirstTime = false;
		}
	}
	
	public void SetQuality(){
		// Nothing happens unless the choice differs from the level read in Awake.
		if(this.previousQuality != this.selectedQuality){
			ModalManager.showMiniModal(
				"genericAlert.title",
				"alert.changingQuality.message",
				"genericAlert.button.Ok",
				MiniModal.MiniModalButtonType.simple,
				delegate() {
					PlayerPrefs.SetInt(CurrentUserParameters.ppQualityToSet, this.selectedQuality);
					PlayerPrefs.Save();
					
					// close 2 modals (miniModal and settingsmodal)
					ModalManager.getInstance().closeLast();
					// The first call closes the mini modal, the second this settings modal.
					ModalManager.getInstance().closeLast();//2
				}, // the "ok" button
				true, //The MiniModal is Embedded in another ModalWindow, avoid it to reset the blur
				0 // no play button
			);
		}
	}
}
