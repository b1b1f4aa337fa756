/*
 * On click, plays a sound and starts a duel with the stored user and track.
 */
using UnityEngine;

public class DuelButtonScript : MonoBehaviour {
	public int userId = -1;
	public int trackId = -1;
	
	void OnClick()
    {
        SoundManager.playFX(soundFX.buttonSpecial);
        DuelLevelSelectionManager.StartDuelWithUser(userId, trackId);
    }
}
