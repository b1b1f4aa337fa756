/*
 * Rankings panel that shows the user's league cup, turbo points and progress toward the next
 * league. It also shows a countdown to the league reset, driven by league manager worker events,
 * and any pending league prizes as notification modals. A static instance lets other code reach
 * the live panel. The league refresh request to the server is throttled to once a minute across
 * instances.
 */
using UnityEngine;
using System.Collections;
using common.model;
using System.Collections.Generic;

public class RankingsButton : MonoBehaviour {
	public GameObject cup;
	public UILabel pointsLabel;
	public UISlider progressBar;
	public UILabel progressBarLabel;
	public UILabel leagueResetTimeLabel;
    private bool alreadyAdded = false;
	
	public static RankingsButton getInstance(){
		return instance;
	}
	private static RankingsButton instance;
	
	static float lastTimeCheckLeague = 0;
	
	void Awake() {
		instance = this;
	}
	
	void OnDestroy() {
		instance = null;
	}
	
	// Use this for initialization
	void Start () {
		progressBarLabel.text = Translate.l("rankings.nextleague");
		// lastTimeCheckLeague is static, so reopening the panel within 60 seconds of the last
		// request skips the server call; 0 means no request has been made yet.
		if(lastTimeCheckLeague == 0f || Time.realtimeSinceStartup - lastTimeCheckLeague > 60f){
			lastTimeCheckLeague = Time.realtimeSinceStartup;
			Server.getInstance().updateCurrentLeague();
		}
		
		refreshData();
	}

    
	public void refreshData() {
		refreshRanking();
		refreshPrize();
	}
	
	public void refreshRanking() {
		MUser user = MUser.getInstance();
		// The reset time shows a placeholder until a league worker event fills it in.
		leagueResetTimeLabel.text = "...";
        cup.GetComponent<LeagueCup>().LeagueId = user.League;
        if (MLeagueManager.getInstance().Leagues != null)
        {
            float min = MLeagueManager.getInstance().Leagues[user.League].min;
            float max = MLeagueManager.getInstance().Leagues[user.League].max;

            // Progress is the points' position within the league's range, computed unclamped: for
            // example, 150 points in a 100–200 league gives 0.5, and points outside the range give
            // values outside 0–1.
            progressBar.value = (user.TurboPoints - min) / (max - min);
        }
        pointsLabel.text = user.TurboPoints.ToString();

		// The flag is cleared first, so the punch animation plays only once until the flag is set
		// again.
		if(user.AnimateTurboPoints){
			user.AnimateTurboPoints = false;
			Vector3 origScale = pointsLabel.gameObject.transform.localScale;
			iTween.PunchScale(pointsLabel.gameObject, 
			                  new Vector3(origScale.x * 3f, origScale.y * 3f, origScale.z),
			                  1.5f);
		}
	}

	public void refreshPrize()
	{
		StartCoroutine(refreshPrizeRoutine());
	}
	
	IEnumerator refreshPrizeRoutine(){
		// The 2-second wait delays the prize modals until after the panel appears.
		yield return new WaitForSeconds(2.0f);
		
		List<MPrize> PrizeToBeConsumed = new List<MPrize>();
		
		// Each pass consumes at most one money prize and one credits prize with What 0 and shows
		// them in one modal, using the position and league of the last one read. The loop runs
		// until no such prizes remain.
		while(MUser.getInstance().Prizes.Count > 0){
            PrizeToBeConsumed.Clear();
            Dictionary<string, object> data = new Dictionary<string, object>();
            data.Add("money", 0);
            data.Add("credits", 0);
            data.Add("league", 0);
            data.Add("position", 0);

            foreach (MPrize prize in MUser.getInstance().Prizes)
            {
                // Prizes of other kinds are left in the list; a second prize of a kind waits for
                // the next pass.
                if (prize.What == 0 && prize.Type == 0 && !PrizeToBeConsumed.Exists(p => p.Type == 0))
                {
                    data["money"] = prize.Value;
                    data["position"] =(int.Parse(prize.Data["position"]));
                    data["league"] =(int.Parse(prize.Data["league"]));
                    PrizeToBeConsumed.Add(prize);
                }
                else if (prize.What == 0 && prize.Type == 1 && !PrizeToBeConsumed.Exists(p => p.Type == 1))
                {
                    data["credits"] = prize.Value;
                    data["position"] = (int.Parse(prize.Data["position"]));
                    data["league"] = (int.Parse(prize.Data["league"]));
                    PrizeToBeConsumed.Add(prize);
                }
                if (PrizeToBeConsumed.Count == 2)
                    break;
            }
            // Only prizes of other kinds are left: nothing to show.
            if (PrizeToBeConsumed.Count == 0)
                break;
            foreach (MPrize prize in PrizeToBeConsumed)
            {
                MUser.getInstance().Prizes.Remove(prize);
            }
            CurrentUserParameters.getInstance().saveCurrentUser();
             ModalManager.showNotificationModal(NotificationModal.notificationType.winLeague, data);
		}
	}
	
	protected void onWorkerWorking(MWorker w){
		leagueResetTimeLabel.text = Utils.formatTimeSeconds(w.getTimeToCompleteWorking());
		int percCompleted = (int) w.getWorkingPercentage();
		// The reset label's color steps through fixed values above 75, 80, 85, 90 and 95 percent
		// of the working time, and otherwise stays at the default; for example, 92 percent uses
		// the value for above 90.
		if(percCompleted > 95){
			leagueResetTimeLabel.color = Utils.HexToColor(0xFF303E, 1f);
		}else if(percCompleted > 90){
			leagueResetTimeLabel.color = Utils.HexToColor(0xFF4A4A, 1f);
		}else if(percCompleted > 85){
			leagueResetTimeLabel.color = Utils.HexToColor(0xFF6E6E, 1f);
		}else if(percCompleted > 80){
			leagueResetTimeLabel.color = Utils.HexToColor(0xFF9696, 1f);
		}else if(percCompleted > 75){
			leagueResetTimeLabel.color = Utils.HexToColor(0xFFC2C2, 1f);
		}else {
			leagueResetTimeLabel.color = Utils.HexToColor(0xFFFFFF, 1f);
		}
	}
	protected void onWorkerStart(MWorker w){
		onWorkerWorking(w);
	}
	protected void onWorkerFinish(MWorker w){
		leagueResetTimeLabel.text = "...";
		leagueResetTimeLabel.color = Utils.HexToColor(0xFFFFFF, 1f);
		refreshData();
	}
	
	/// <summary>
	/// Handlers are added on enable and removed on disable, so a disabled or destroyed panel
	/// receives no worker callbacks.
	/// </summary>
	void OnEnable() {
		MLeagueManager.getInstance().onStartWorkingEvent += onWorkerStart;
		MLeagueManager.getInstance().onWorkingEvent += onWorkerWorking;
		MLeagueManager.getInstance().onFinishWorkingEvent += onWorkerFinish;
	}
	
	void OnDisable() {
		MLeagueManager.getInstance().onStartWorkingEvent -= onWorkerStart;
		MLeagueManager.getInstance().onWorkingEvent -= onWorkerWorking;
		MLeagueManager.getInstance().onFinishWorkingEvent -= onWorkerFinish;
	}
}
