/*
 * Plays and scales the scene's audio sources: an engine list, a crowd list and one camera source.
 * Awake registers the component as the shared instance and puts every child AudioSource into the
 * crowd list. Engine sources are added only through addSource. Once enableSources has turned a
 * list on, FixedUpdate starts that list's silent sources one per fixed step, and addSource re-arms
 * the pass when a silent source joins. Every start goes through play, which multiplies the
 * source's volume by the SoundManager SFX volume.
 */
using System.Collections.Generic;
using UnityEngine;

public class AlreRoAudioManager : FinderBaseClass {
    public enum AudioLists { ENGINES = 0, CROWD = 1 };
    public AudioSource cameraSource;
    private List<AudioSource> enginesAudioSources = new List<AudioSource>();
    private List<AudioSource> crowdAudioSources = new List<AudioSource>();
    /// <summary>
    /// The activate flags are set by enableSources and never cleared; the all-activated flags turn
    /// true after a pass finds nothing silent, and addSource resets them.
    /// </summary>
    private bool activateEnginesSources, allEngineSourcesActivated;
    private bool activateCrowdSources, allCrowdSourcesActivated;
    /// <summary>
    /// Set only in Awake, so the 0.1 s check in FixedUpdate holds back starts only during the first
    /// tenth of a second after Awake.
    /// </summary>
    private float lastTime;

    /// <summary>
    /// Each Awake replaces this reference and OnDestroy clears it, so getInstance returns null when
    /// no manager exists.
    /// </summary>
    private static AlreRoAudioManager instance;
    public static AlreRoAudioManager getInstance() {
        return instance;
    }

    void Awake() {
        lastTime = Time.time;
        instance = this;
        foreach (AudioSource s in GetComponentsInChildren<AudioSource>()) {
            addSource(s, crowdAudioSources);
        }
    }

    void OnDestroy() {
        instance = null;
    }


    void FixedUpdate() {
        // Each pass starts at most one silent source, with loop on, then breaks. Three silent
        // engines take three fixed steps, and the fourth step sets the flag. An empty list sets it
        // on the first pass.
        if (this.activateEnginesSources && !this.allEngineSourcesActivated) {
            if (Time.time - this.lastTime >= 0.1f) {
                this.allEngineSourcesActivated = true;
                foreach (AudioSource s in this.enginesAudioSources) {
                    if (!s.isPlaying) {
                        this.allEngineSourcesActivated = false;
                        this.play(s);
                        break;
                    }
                }
            }
        }
        if (this.activateCrowdSources && !this.allCrowdSourcesActivated) {
            if (Time.time - this.lastTime >= 0.1f) {
                this.allCrowdSourcesActivated = true;
                foreach (AudioSource s in this.crowdAudioSources) {
                    if (!s.isPlaying) {
                        this.allCrowdSourcesActivated = false;
                        this.play(s);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// This only raises a flag, so playback begins on later FixedUpdate calls.
    /// </summary>
    public void enableSources(AudioLists sourcesList) {
        switch (sourcesList) {
            case AudioLists.CROWD:
                activateCrowdSources = true;
                break;
            case AudioLists.ENGINES:
                activateEnginesSources = true;
                break;
        }
    }

    public AlreRoAudioManager playCameraSource() {
        this.play(cameraSource);
        return this;
    }

    public AlreRoAudioManager stopCameraSource() {
        this.cameraSource.Stop();
        return this;
    }

    /// <summary>
    /// Uses play's default loop=true; sources already playing are left untouched.
    /// </summary>
    public AlreRoAudioManager loopSources(List<AudioSource> sourcesList) {
        foreach (AudioSource s in sourcesList) {
            if (!s.isPlaying) {
                this.play(s);
            }
        }
        return this;
    }

    /// <summary>
    /// Unlike loopSources, this defaults to loop=false. Sources already playing keep their loop
    /// setting and volume.
    /// </summary>
    public AlreRoAudioManager playSources(List<AudioSource> sourcesList, bool loop = false) {
        foreach (AudioSource s in sourcesList) {
            if (!s.isPlaying) {
                this.play(s, loop);
            }
        }
        return this;
    }

    public AlreRoAudioManager stopSources(List<AudioSource> sourcesList) {
        foreach (AudioSource s in sourcesList) {
            if (s.isPlaying) {
                s.Stop();
            }
        }
        return this;
    }

    public void addSource(AudioSource s, AudioLists sourcesList) {
        switch (sourcesList) {
            case AudioLists.CROWD:
                addSource(s, this.crowdAudioSources);
                break;
            case AudioLists.ENGINES:
                addSource(s, this.enginesAudioSources);
                break;
        }
    }

    /// <summary>
    /// A null source is ignored, and duplicates are not checked. Any list other than the engine
    /// list clears the crowd flag. Only a silent source clears the flag, because a playing one
    /// needs no start.
    /// </summary>
    AlreRoAudioManager addSource(AudioSource s, List<AudioSource> sourcesList) {
        if (s != null) {
            if (!s.isPlaying) {
                if (sourcesList == this.enginesAudioSources) this.allEngineSourcesActivated = false;
                else this.allCrowdSourcesActivated = false;
            }
            sourcesList.Add(s);
        }
        return this;
    }
    
    /// <summary>
    /// The factor is 2, or 0.5 when lower is true. AudioSource volume is limited to 0–1, so
    /// doubling 0.8 gives 1 and a later halving gives 0.5, not 0.8.
    /// </summary>
    public void MultiplyAllSourcesVolume(bool lower) {
        float volFactor = 2f;
        if (lower) volFactor = 1f / volFactor;
        this.cameraSource.volume *= volFactor;
        foreach (AudioSource s in this.enginesAudioSources) {
            s.volume *= volFactor;
        }
        foreach (AudioSource s in this.crowdAudioSources) {
            s.volume *= volFactor;
        }
    }

    /// <summary>
    /// Volume is scaled, not set: a 0.8 source with SFX volume 0.5 plays at 0.4, and each further
    /// call scales it again. Without a SoundManager the factor is 1.
    /// </summary>
    public AlreRoAudioManager play(AudioSource s, bool loop = true) {
        float vol = 1;
        if (SoundManager.getInstance() != null) {
            vol = SoundManager.getInstance().getSFXVol();
        }
        s.volume *= vol;
        s.loop = loop;
        s.Play();
        return this;
    }
}
