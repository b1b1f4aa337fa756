using common.model;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The past duels, one row per MRaceHistoryElement of currentList (newest first, as given), and
/// how many challenges the user has received. No server call or model in the game provides the
/// history, so currentList is empty unless it is set; the modal then shows its empty label. The
/// object also carries the ModalWindow that ModalManager.showChallengeHistoryModal opens.
/// </summary>
public class ChallengeHistoryModal : ModalContentBase
{
	public static string MODAL_ID = "challengeHistoryModal";

	/// <summary>
	/// One row: a FinderBaseClass with YouName, OtherName, YourTime, OtherTime, TrackName, Date,
	/// Result and Wins labels and an OtherTexture for the opponent's Facebook picture.
	/// </summary>
	public GameObject userlinePrefab;

	public UIScrollView panel;
	public UIGrid challengeList;
	public MRaceHistoryElement[] currentList = new MRaceHistoryElement[0];

	public override void onWorkerWorking(MWorker w)
	{
	}

	public override void onWorkerFinish(MWorker w)
	{
	}

	/// <summary>
	/// openModal activates the modal on every showing, so the rows are rebuilt each time.
	/// </summary>
	private void OnEnable()
	{
		PopulateRows(currentList);
	}

	public void PopulateRows(MRaceHistoryElement[] list)
	{
		Utils.DestroyAllChild(challengeList.transform);
		if (list == null)
		{
			list = new MRaceHistoryElement[0];
		}
		for (int i = 0; i < list.Length; i++)
		{
			GameObject row = NGUITools.AddChild(this.challengeList.gameObject, this.userlinePrefab);
			// Zero-padded so a grid sorted by name keeps the list's order.
			row.name = "ROW" + Utils.formatMillis(i);
			this.fillRow(row.GetComponent<FinderBaseClass>(), list[i]);
		}

		this.getGO("emptyLabel").SetActive(list.Length == 0);
		this.getLabel("emptyLabel").text = Translate.l("modal.challengehistory.empty");
		this.getLabel("receivedLabel").text = Translate.l("modal.challengehistory.received", new Dictionary<string, string>
		{
			{ "val", string.Empty + MUser.getInstance().ChallengesReceived }
		}, true);

		if (list.Length > 0)
		{
			this.ResetPanelPosition();
			base.StartCoroutine(this.UpdateCollider());
		}
	}

	/// <summary>
	/// Times are milliseconds and the date a Unix timestamp in seconds, as the game's other
	/// timestamps. The win counts are shown challenger first: which side is the user's is not
	/// known from the element.
	/// </summary>
	private void fillRow(FinderBaseClass row, MRaceHistoryElement e)
	{
		bool won = e.you != null && e.winnerId == e.you.UserId;
		row.getLabel("YouName").text = e.you != null ? e.you.UserName : string.Empty;
		row.getLabel("OtherName").text = e.other != null ? e.other.UserName : string.Empty;
		row.getLabel("YourTime").text = formatTime(e.yourTime);
		row.getLabel("OtherTime").text = formatTime(e.otherTime);
		row.getLabel("TrackName").text = Translate.l(Tracks.getTrackById(e.track).getName());
		row.getLabel("Date").text = new DateTime(1970, 1, 1).ToLocalTime().AddSeconds(e.challengeDate).ToString("dd/MM/yyyy");
		row.getLabel("Result").text = Translate.l(won ? "modal.challengehistory.won" : "modal.challengehistory.lost");
		row.getLabel("Wins").text = e.challengerNumWin + " - " + e.challengedNumWin;

		UITexture texture = row.getTexture("OtherTexture");
		if (e.other != null && !string.IsNullOrEmpty(e.other.FacebookId))
		{
			FacebookExtended.instance.fetchProfileImageForUserId(e.other.FacebookId, delegate(Texture2D t)
			{
				// The row may be gone when the picture arrives.
				if (texture != null)
				{
					texture.mainTexture = t;
				}
			}, "?width=50&height=50");
		}
	}

	/// <summary>
	/// A time of zero or less is a race without a time.
	/// </summary>
	private static string formatTime(int millis)
	{
		return millis > 0 ? Utils.formatTimeMillis(millis / 1000f) : "--";
	}

	private IEnumerator UpdateCollider()
	{
		// One frame lets the grid lay out the new rows before the collider is sized to them.
		yield return new WaitForEndOfFrame();
		NGUITools.AddWidgetCollider(this.challengeList.gameObject);
	}

	private void ResetPanelPosition()
	{
		this.challengeList.Reposition();
		this.panel.ResetPosition();
		this.challengeList.Reposition();
	}
}
