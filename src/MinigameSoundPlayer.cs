/*
 * Maps a minigame result id to a sound effect: 0 miss, 1 bad, 2 nice, 3 great, 4 perfect. Any
 * other id plays the miss sound.
 */
using UnityEngine;

public class MinigameSoundPlayer : MonoBehaviour {

    public void PlaySfx(int id) {
        switch (id) {
            case 0: SoundManager.playFX(soundFX.minigameMiss, false, false); break;
            case 1: SoundManager.playFX(soundFX.minigameBad, false, false); break;
            case 2: SoundManager.playFX(soundFX.minigameNice, false, false); break;
            case 3: SoundManager.playFX(soundFX.minigameGreat, false, false); break;
            case 4: SoundManager.playFX(soundFX.minigamePerfect, false, false); break;
            default: SoundManager.playFX(soundFX.minigameMiss, false, false); break;
        }
    }
}
