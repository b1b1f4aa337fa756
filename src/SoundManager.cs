/*
 * Keeps one persistent sound manager with a looping music source and a sound-effects source, both
 * found by child name. Awake enforces the single instance and reads the saved on/off preferences.
 * It applies them through the volume properties, which also start or stop the music. Static
 * helpers such as playFX and playDelayedFX do nothing when no instance exists, and they return the
 * instance, or null, so calls can be chained. Effects are loaded from Resources by their name in
 * fxStrings, either ahead of time by preloadFX or on each play.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SoundManager : FinderBaseClass {
	
	public const float MIN_MUSIC_VOLUME = 0.0f;
	public const float MIN_SFX_VOLUME = 0.0f;
	public const float MAX_MUSIC_VOLUME = 0.6f;
	public const float MAX_SFX_VOLUME = 0.9f;
	
	private AudioSource MusicPlayer;
	private AudioSource SFXPlayer; //this is a one shot player, that does not loop, nor fades in and out
	
	private bool musicEnabled;
	private bool sfxEnabled;
	
	private float musicVolume;
	private float sfxVolume;
	
	/// <summary>
	/// Holds clips cached by preloadFX; playEffect checks here before loading from Resources.
	/// </summary>
	private Dictionary<soundFX, AudioClip> preloadedSounds = new Dictionary<soundFX, AudioClip>();
	
	private static SoundManager instance = null;

	/// <summary>
	/// Maps each effect to its file name under Resources/SoundFX; an effect missing from this table
	/// makes the lookup in preloadFX or playEffect throw KeyNotFoundException.
	/// </summary>
	private Dictionary<soundFX, string> fxStrings = new Dictionary<soundFX, string>{
		{soundFX.buttonStandard, "buttonStandard"},
		{soundFX.buttonBack, "buttonBack"},
		{soundFX.buttonSpecial, "buttonSpecial"},
		{soundFX.buttonError, "buttonError"},
		{soundFX.behaviourWheelEffect, "behaviourWheelEffect"},
		{soundFX.enteringQualification, "enteringQualification"},
		{soundFX.enteringRace, "enteringRace"},
		{soundFX.enteringRaceRoom, "enteringRaceRoom"},
		{soundFX.enteringRegulation, "enteringRegulation"},
		{soundFX.trafficLight, "trafficLight"}, 
		{soundFX.radioComunication, "radioComunication"},
		{soundFX.buttonMinigame, "buttonMinigame"},
		{soundFX.earnExperience, "earnExperience"},
		{soundFX.earnMoney, "earnMoney"},
		{soundFX.cameraZooming, "cameraZooming"},
		{soundFX.completeNotificationClick, "completeNotificationClick"},
		{soundFX.completeNotificationPopup, "completeNotificationPopup"},
		{soundFX.fans, "fans"},
		{soundFX.fansClapping, "fansClapping"},
		{soundFX.carEngineBackground, "carEngineBackground"},
		{soundFX.carEngineStart, "carEngineStart"},
		{soundFX.minigameMiss, "minigame-miss"},
		{soundFX.minigameBad, "minigame-bad"},
		{soundFX.minigameNice, "minigame-nice"},
		{soundFX.minigameGreat, "minigame-great"},
		{soundFX.minigamePerfect, "minigame-perfect"},
		{soundFX.trafficLightSingle, "trafficLightSingle"},
		{soundFX.trafficLightFinal, "trafficLightFinal"},
		{soundFX.introMinigame, "introMinigame"},
		{soundFX.goMinigame, "goMinigame"},
	};
	
	//properties (get / set)
	public bool MusicEnabled{
		get {
			return musicEnabled;
		}
		set {
			musicEnabled = value;
		}
	}
	
	public bool SFXEnabled{
		get {
			return sfxEnabled;
		}
		set {
			sfxEnabled = value;
		}
	}
	
	public float MusicVolume{
		get {
			return musicVolume;
		}
		set {
			bool musicStatus = true;
			// Every value above zero ends at the maximum: 0.3 gives 0.6, 0.8 is clamped to 0.6,
			// and 0 or less gives 0 and stops the music.
			musicVolume = MAX_MUSIC_VOLUME;
			if (value <= 0.0 ){
				musicVolume = MIN_MUSIC_VOLUME;
				musicStatus = false;
			}
			if (value >= MAX_MUSIC_VOLUME){
				musicVolume = MAX_MUSIC_VOLUME;
			}
			MusicPlayer.volume = musicVolume;
			if(musicStatus){
				playMusic();
				MusicEnabled = true;
			}else{
				stopMusic();
				MusicEnabled = false;
			}
		}
	}
	
	public float SFXVolume{
		get {
			return sfxVolume;
		}
		set {
			// Effects follow the same pattern: 0.5 gives 0.9 and leaves SFXEnabled unchanged, 0 or
			// less gives 0 and disables effects, and 0.9 or more gives 0.9 and enables them.
			sfxVolume = MAX_SFX_VOLUME;
			if (value <= 0.0 ){
				sfxVolume = MIN_SFX_VOLUME;
				SFXEnabled = false;
			}
			if (value >= MAX_SFX_VOLUME){
				sfxVolume = MAX_SFX_VOLUME;
				SFXEnabled = true;
			}
			SFXPlayer.volume = sfxVolume;
		}
	}
	
	public static SoundManager getInstance(){
		return instance;
	}
	
	void Awake(){
		
		// A second manager, such as one from a reloaded scene, destroys itself and returns before
		// touching the players, leaving the first in charge.
		if(instance == null){
			// if I am first instance, make me the Singleton
			instance = this;
		}else if(instance != this){
			//if I am not first instance, delete me
			Destroy(base.gameObject);
			return;
		}
		
		MusicPlayer = getGO("MusicPlayer").GetComponent<AudioSource> ();
		SFXPlayer = getGO("SFXPlayer").GetComponent<AudioSource> ();

		// A missing preference counts as enabled, because the default passed is 1.
		if(PlayerPrefs.GetInt(CurrentUserParameters.ppMusicEnabled, 1) == 1)
			MusicEnabled = true;
		else
			MusicEnabled = false;
		
		if(PlayerPrefs.GetInt(CurrentUserParameters.ppSFXEnabled, 1) == 1)
			SFXEnabled = true;
		else
			SFXEnabled = false;
		
		// Goes through the setters so the player volumes and music playback match the saved flags.
		MusicVolume = MusicEnabled ? MAX_MUSIC_VOLUME : 0f;
		SFXVolume = SFXEnabled ? MAX_SFX_VOLUME : 0f;

		DontDestroyOnLoad(base.gameObject); //the Sound Manager stays for the entire duration
	
	}

	// Use this for initialization
	void Start () {
		// Follows the main camera's position only when music is allowed in the current scene.
		if (checkScene() && Camera.main != null) {
			transform.position = Camera.main.transform.position;
		}
	}

	void OnLevelWasLoaded(int level){
		// Runs on each scene load, so race scenes silence the menu music and other scenes resume
		// it.
		checkScene();
	}

	public bool checkScene(){
		//let's add some checks... we do not want the music to start playing over the race theme ...
		if(MenuScenesManager.getInstance().isRaceScene()){
			stopMusic ();
			return false;
		}else{
			playMusic();
			return true;
		}
	}

	public SoundManager setMusicVolume(float v)
	{
		MusicVolume = v;
		
		return this;
	}
	
	public static SoundManager setMusicVol(float v)
	{
		// Static form of setMusicVolume that is safe to call before any instance exists; it
		// returns null in that case.
		if(getInstance() != null)
		{
			getInstance().MusicVolume = v;
		}
		return getInstance();
	}
	
	public AudioSource getMusicPlayer()
	{
		return MusicPlayer;
	}
	
	public float getMusicVol()
	{
		return MusicPlayer.volume;
	}
	
	public SoundManager setSFXVolume(float v)
	{
		SFXVolume = v;
		
		return this;
	}
	
	public static SoundManager setSFXVol(float v)
	{
		if(getInstance() != null)
			getInstance().SFXVolume = v;
		return getInstance();
	}
	
	public AudioSource getSFXPlayer()
	{
		return SFXPlayer;
	}
	
	public float getSFXVol()
	{
		return SFXVolume;
	}
	
	//must return SoundManager since this is a chained method
	public SoundManager stopMusic(){ //I need this to resume this or play a particular music
		// Looks the source up again if the field is still unset, so the call works even before
		// Awake has assigned it.
		if (MusicPlayer == null)
			MusicPlayer = getGO("MusicPlayer").GetComponent<AudioSource> ();
		MusicPlayer.Stop();
		return this;
	}
	
	public SoundManager playMusic(){ //I need this to resume this or play a particular music
		if (MusicPlayer == null)
			MusicPlayer = getGO("MusicPlayer").GetComponent<AudioSource> ();
		// Playing only when stopped keeps a running track from restarting from the beginning.
		if(!MusicPlayer.isPlaying && MusicPlayer.active){
			MusicPlayer.loop = true;
			MusicPlayer.Play();
		}
		return this;
	}

	//but why here?
	public SoundManager preloadFX(soundFX fx){
	
		// Loads each effect once; later calls keep the cached clip.
		if(!preloadedSounds.ContainsKey(fx)){
			preloadedSounds.Add(fx, (AudioClip)Resources.Load("SoundFX/"+fxStrings[fx], typeof(AudioClip)));
		}
		
		return this; //being chainable
	}
	
	//I want to be able to play a sound at a later time, like a half second after the function activates
	public static SoundManager playDelayedFX(soundFX fx, bool exclusivePlay, float delay, bool onSecondChannel = false)
	{
		if(getInstance() != null)
			getInstance().StartCoroutine(getInstance().PlaySoundAfterDelay(fx, exclusivePlay, delay, onSecondChannel));
		
		return getInstance();
	}
	
	public static SoundManager playFX(soundFX fx, bool exclusivePlay = false, bool onSecondChannel = false){
		if(getInstance() != null)
			getInstance().playEffect(fx, exclusivePlay, onSecondChannel);
	
		return getInstance();
	}

	private SoundManager playEffect(soundFX fx, bool playIfMute, bool onSecondChannel){
		AudioClip sound = null;

		if(preloadedSounds.ContainsKey(fx)){
			sound = preloadedSounds[fx];
		}else{
			//not here!
			sound = (AudioClip)Resources.Load("SoundFX/"+fxStrings[fx], typeof(AudioClip));
		}
		
		// The second channel overlaps any clip already playing and ignores exclusivity.
		if(onSecondChannel){
			SFXPlayer.PlayOneShot(sound);
		}else{
			if(sound != null){
				// With exclusivePlay true, the clip is skipped while another clip plays on the
				// main channel; with false, it replaces the current clip.
				if (!playIfMute || !SFXPlayer.isPlaying) { //nothing is playing or you do not care what is playing
					SFXPlayer.loop = false;
					SFXPlayer.clip = sound;
					SFXPlayer.Play();
				}
			}
		}
		return this;
	}
	
	private IEnumerator PlaySoundAfterDelay(soundFX fx, bool exclusivePlay, float delay, bool onSecondChannel){
		// The effect is looked up, and the exclusivity check made, when the delay ends rather than
		// when the call was made.
		yield return new WaitForSeconds(delay);
		playEffect(fx, exclusivePlay, onSecondChannel);
	}
}
