using UnityEngine;
using viewer.model;

/// <summary>
/// The 1vs1 proposal: the race's track and the two players, each with level, Facebook picture and
/// best time on that track. Go and close both close the modal first and then run the caller's
/// callback, so the callbacks must not close it again. The object also carries the ModalWindow that
/// ModalManager.showChallengeModal opens.
/// </summary>
public class ChallengeModal : FinderBaseClass {

	public static string modalid = "challengeModal";

	private Callback closeCallback;
	private Callback goCallback;
	private MRaceUser player1;
	private MRaceUser player2;

	/// <summary>
	/// race must hold its track; p1 is shown on the left, p2 on the right. Either callback may be
	/// null.
	/// </summary>
	public void init (MRace race, MRaceUser p1, MRaceUser p2, Callback closeCallback, Callback goCallback) {
		this.closeCallback = closeCallback;
		this.goCallback = goCallback;

		// The window is registered by openNullModal, which leaves title and id to the content.
		ModalWindow window = GetComponent<ModalWindow> ();
		window.id = modalid;
		window.TitleText = Translate.l ("modal.race.duel");
		window.init ();

		Utils.mapRaceToGUI (this, "TrackCont", race);
		int trackId = race.getTrack ().getId ();
		showPlayer ("P1", p1, trackId);
		showPlayer ("P2", p2, trackId);

		// The click scripts are added once and keep pointing at this modal, which reads the
		// callbacks of the latest init.
		if (getGO ("GoButton").GetComponent<MiniModalButtonScript> () == null) {
			getGO ("GoButton").AddComponent<MiniModalButtonScript> ().click = onGo;
		}
		if (getGO ("CloseButton").GetComponent<MiniModalButtonScript> () == null) {
			getGO ("CloseButton").AddComponent<MiniModalButtonScript> ().click = onClose;
		}
	}

	private void showPlayer (string basestr, MRaceUser user, int trackId) {
		if (basestr == "P1") {
			player1 = user;
		} else {
			player2 = user;
		}
		getLabel (basestr + "/NameLabel").text = user.UserName;
		getLabel (basestr + "/LevelLabel").text = Translate.l ("user.lvl") + " " + user.Level;
		int best = user.GetTrackBestTime (trackId);
		// Best times are in milliseconds; -1 means no time on this track yet.
		getLabel (basestr + "/BestTimeLabel").text = best < 0 ? "--" : Utils.formatTimeMillis (best / 1000f);

		// The picture shows only once it has arrived, and only if the modal still shows this player.
		UITexture picture = getTexture (basestr + "/UserTexture");
		picture.gameObject.SetActive (false);
		if (!string.IsNullOrEmpty (user.FacebookId)) {
			FacebookExtended.instance.fetchProfileImageForUserId (user.FacebookId, delegate(Texture2D t) {
				if (picture != null && user == (basestr == "P1" ? player1 : player2)) {
					picture.mainTexture = t;
					picture.gameObject.SetActive (true);
				}
			}, "?width=50&height=50");
		}
	}

	private void onGo () {
		Callback cb = goCallback;
		closeModal ();
		if (cb != null) {
			cb ();
		}
	}

	private void onClose () {
		Callback cb = closeCallback;
		closeModal ();
		if (cb != null) {
			cb ();
		}
	}

	/// <summary>
	/// Kept for the next proposal, like the notification modal: unregistered and hidden.
	/// </summary>
	private void closeModal () {
		closeCallback = null;
		goCallback = null;
		ModalManager.getInstance ().unregisterModal (modalid);
		gameObject.SetActive (false);
	}
}
