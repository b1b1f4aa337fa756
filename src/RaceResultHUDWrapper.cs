/*
 * Shows the post-race result screen: it snapshots the local user in Start, asks the server for the
 * user's state after the race, and shows the gains as labels. After the store refresh finishes, a
 * two-second coroutine sets refreshPrices, and Update then ticks every 0.1 s, moving credits,
 * money and experience from the snapshot toward the server values in steps sized so the count
 * takes about secondsToGo seconds. When all three counts run out, the server values are copied
 * into the shared user and saved, and the score grid is shown once. A 30-second watchdog raises a
 * connection alert unless the store refresh callback clears problems first. The static instance is
 * set in Awake and cleared in OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RaceResultHUDWrapper : FinderBaseClass
{
	private static RaceResultHUDWrapper instance;

	/// <summary>
	/// A clone, so the animated counts change only this copy; the shared user gets the server
	/// values only when the count in Update finishes.
	/// </summary>
	private common.model.MUser currentUser;

	/// <summary>
	/// Target values, from the server reply or the bonus minigame; Update snaps each field to them
	/// when its count runs out.
	/// </summary>
	private common.model.MUser nextUser;

	/// <summary>
	/// Level at scene start; refreshScoreProgBar rewrites the level label only once the animated
	/// level differs from it.
	/// </summary>
	private int currLevel;

	/// <summary>
	/// This and the next two fields hold the amount still left to count; each Update tick subtracts
	/// its step.
	/// </summary>
	private int creditsDiff;

	private int tdollarsDiff;

	private int expDiff;

	private bool refreshPrices;

	/// <summary>
	/// Time.time of the last tick; 0 lets the next Update tick at once.
	/// </summary>
	private float lastTimeRefreshPrice;

	/// <summary>
	/// Steps per tick, at least 1: a gain of 500 over 2 seconds gives 500 / 20 = 25, so 20 ticks at
	/// 0.1 s; a gain of 7 gives 0, raised to 1 so the count still ends.
	/// </summary>
	private int creditsPerDec;

	private int tdollarsPerDec;

	private int expPerDec;

	private float secondsToGo = 2f;

	/// <summary>
	/// Guards the driver race count increment and the score grid so a later bonus count does not
	/// repeat them.
	/// </summary>
	private bool onlyFirstTime = true;

	private bool continueLoading;

	private bool finishPreviousAnimation;

	/// <summary>
	/// Set by DelayedCheckProblem and cleared by the store refresh callback; still true after 30 s
	/// means an alert.
	/// </summary>
	private bool problems;

	public static RaceResultHUDWrapper getInstance()
	{
		return RaceResultHUDWrapper.instance;
	}

	private void Awake()
	{
		RaceResultHUDWrapper.instance = this;
	}

	private void Start()
	{
		this.currentUser = common.model.MUser.getInstance().Clone();
		this.currLevel = this.currentUser.Level;
		base.getLabel("Title/GPTitle").text = Translate.l(AlreRoRaceManager.getInstance().currentRace.getTrack().getName());
		if (common.model.MUser.getInstance().CurrentRaceType == (int)viewer.model.MRace.RaceType.quick_race)
		{
			base.getLabel("Title/ModeTitle").text = Translate.l("modal.race.quickRace");
		}
		else if (common.model.MUser.getInstance().CurrentRaceType == RaceType.TYPE_AGONISTIC)
		{
			base.getLabel("Title/ModeTitle").text = Translate.l("modal.race.duel");
		}
		else
		{
			base.getLabel("Title/ModeTitle").text = "Tutorial";
		}
		base.getLabel("LeftWrapper/UserStatusWrapper/LevelLabel").text = Translate.l("user.lvl") + " " + this.currLevel;
		base.getLabel("LeftWrapper/UserStatusWrapper/NameLabel").text = string.Empty + this.currentUser.Nick;
		this.initDriverResults();
		this.refreshUserData();
		// Hidden until the server reply arrives; refreshCurrentUser shows them again.
		base.getGO("LeftWrapper").SetActive(false);
		base.getGO("RacePriceLabels").SetActive(false);
		this.refreshCurrentUser();
		base.getGO("GoToHQButton").SetActive(false);
		base.getGO("PlayAgainButton").SetActive(false);
	}

	private void refreshUserData()
	{
		base.getLabel("LeftWrapper/CoinsWrapper/Label").text = Utils.formatCurrency((double)this.currentUser.Money, 0);
		base.getLabel("LeftWrapper/CreditsWrapper/Label").text = Utils.formatCurrency((double)this.currentUser.Credits, 0);
		this.refreshScoreProgBar();
	}

	private void initDriverResults()
	{
		ResultsPanelManager.getInstance().initDriverGrid();
	}

	private void refreshCurrentUser()
	{
		NetworkErrorCallback connectionError = new NetworkErrorCallback(delegate(WWW www)
		{
			ModalManager.showMiniModal("alert.connectionError.title", "alert.connectionError.message", "alert.connectionError.button", MiniModal.MiniModalButtonType.simple, new Callback(delegate()
			{
				MenuScenesManager.getInstance().changingSceneTo(MenuScenesManager.Scene.mainmenu);
			}), false, 0);
		});
		// The same error callback is passed as the second argument, so a network failure and a
		// refused result both end at the main menu.
		ServerRequest.getInstance().getUserRaceStatus(new NetworkCallback<common.model.MUser>(delegate(common.model.MUser resp, ServerPacket<common.model.MUser> response, string json)
		{
			if (response.isResultOp())
			{
				this.nextUser = resp;
				// Gains are measured against the snapshot taken in Start, not the shared user.
				this.creditsDiff = resp.Credits - this.currentUser.Credits;
				this.tdollarsDiff = resp.Money - this.currentUser.Money;
				this.expDiff = resp.Score - this.currentUser.Score;
				this.creditsPerDec = Math.Max(1, (int)(this.creditsDiff / (this.secondsToGo * 10f)));
				this.tdollarsPerDec = Math.Max(1, (int)(this.tdollarsDiff / (this.secondsToGo * 10f)));
				this.expPerDec = Math.Max(1, (int)(this.expDiff / (this.secondsToGo * 10f)));
				base.getGO("RacePriceLabels").SetActive(true);
				base.getLabel("RacePriceLabels/CreditsLabel").text = "+" + Utils.formatCurrency((double)this.creditsDiff, 0);
				base.getLabel("RacePriceLabels/ExpLabel").text = string.Concat(new object[]
				{
					(this.expDiff <= 0) ? string.Empty : "+",
					this.expDiff,
					" ",
					Translate.l("user.exp")
				});
				base.getLabel("RacePriceLabels/TDollarsLabel").text = "+" + Utils.formatCurrency((double)this.tdollarsDiff, 0);
				// The watchdog starts only after a successful reply and is stopped by the flag
				// cleared in the callback below.
				base.StartCoroutine("DelayedCheckProblem");
				Server.getInstance().updateStoreHouse(new Callback(delegate()
				{
					SoundManager.playFX(soundFX.earnExperience, false, false);
					SoundManager.playDelayedFX(soundFX.earnMoney, false, 3f, false);
					base.getGO("LoadingCont").SetActive(false);
					base.getGO("LeftWrapper").SetActive(true);
					base.getGO("GoToHQButton").SetActive(true);
					base.getGO("ResultPanel").SetActive(true);
					base.StartCoroutine("DelayedRefreshPrices");
					this.problems = false;
					common.model.MDriver driver = common.model.MTalentScout.getInstance().getDriver();
					bool poorEnergy = driver.isPoorEnergy();
					bool poorCondition = common.model.ChiefMechanic.getInstance().getCurrentCar().isPoorCondition();
					// Play again is offered only when neither the driver's energy nor the car's
					// condition is poor.
					base.getGO("PlayAgainButton").SetActive(!poorEnergy && !poorCondition);
				}));
			}
			else
			{
				// A refusal is shown as the network error is, with the way back to HQ.
				connectionError(null);
			}
		}), connectionError);
	}

	/// <summary>
	/// Measures gains against the shared user rather than the local snapshot, then restarts the
	/// count; lastTimeRefreshPrice is reset so the first tick runs as soon as refreshPrices is set.
	/// </summary>
	public void animateBonusMinigame(common.model.MUser resp)
	{
		base.getGO("RacePriceLabels/CreditsLabel").SetActive(true);
		base.getGO("RacePriceLabels/ExpLabel").SetActive(true);
		base.getGO("RacePriceLabels/TDollarsLabel").SetActive(true);
		this.nextUser = resp;
		this.creditsDiff = resp.Credits - common.model.MUser.getInstance().Credits;
		this.tdollarsDiff = resp.Money - common.model.MUser.getInstance().Money;
		this.expDiff = resp.Score - common.model.MUser.getInstance().Score;
		ResultsPanelManager.getInstance().setBonusLabel(this.tdollarsDiff, this.expDiff);
		this.creditsPerDec = Math.Max(1, (int)(this.creditsDiff / (this.secondsToGo * 10f)));
		this.tdollarsPerDec = Math.Max(1, (int)(this.tdollarsDiff / (this.secondsToGo * 10f)));
		this.expPerDec = Math.Max(1, (int)(this.expDiff / (this.secondsToGo * 10f)));
		base.getGO("RacePriceLabels").SetActive(true);
		base.getLabel("RacePriceLabels/CreditsLabel").text = "+" + Utils.formatCurrency((double)this.creditsDiff, 0);
		base.getLabel("RacePriceLabels/ExpLabel").text = string.Concat(new object[]
		{
			(this.expDiff <= 0) ? string.Empty : "+",
			this.expDiff,
			" ",
			Translate.l("user.exp")
		});
		base.getLabel("RacePriceLabels/TDollarsLabel").text = "+" + Utils.formatCurrency((double)this.tdollarsDiff, 0);
		base.StartCoroutine("DelayedRefreshPrices");
		this.lastTimeRefreshPrice = 0f;
	}

	private IEnumerator DelayedRefreshPrices()
	{
		yield return new WaitForSeconds(2f);
		this.refreshPrices = true;
		yield break;
	}

	private IEnumerator DelayedCheckProblem()
	{
		// Set before the wait, so only the store refresh callback can cancel the alert.
		this.problems = true;
		yield return new WaitForSeconds(30f);
		if (this.problems)
		{
			ModalManager.showMiniModal("alert.connectionError.title", "alert.connectionError.message", "alert.connectionError.button", MiniModal.MiniModalButtonType.simple, new Callback(delegate()
			{
				MenuScenesManager.getInstance().changingSceneTo(MenuScenesManager.Scene.splash);
			}), false, 0);
		}
		yield break;
	}

	private void Update()
	{
		// Ticks at most once per 0.1 s while refreshPrices is set.
		if (this.refreshPrices && (this.lastTimeRefreshPrice == 0f || Time.time - this.lastTimeRefreshPrice > 0.1f))
		{
			this.continueLoading = false;
			this.lastTimeRefreshPrice = Time.time;
			// Each diff is reduced before it is tested: with 25 left and a step of 25 it reaches
			// 0, so that field snaps to nextUser and its label hides, which also absorbs any
			// rounding left by the integer step.
			this.creditsDiff -= this.creditsPerDec;
			this.expDiff -= this.expPerDec;
			this.tdollarsDiff -= this.tdollarsPerDec;
			if (this.creditsDiff > 0)
			{
				this.continueLoading = true;
				base.getLabel("RacePriceLabels/CreditsLabel").text = "+" + Utils.formatCurrency((double)this.creditsDiff, 0);
				this.currentUser.Credits += this.creditsPerDec;
			}
			else
			{
				this.currentUser.Credits = this.nextUser.Credits;
				base.getGO("RacePriceLabels/CreditsLabel").SetActive(false);
			}
			if (this.expDiff > 0)
			{
				this.continueLoading = true;
				base.getLabel("RacePriceLabels/ExpLabel").text = string.Concat(new object[]
				{
					"+",
					this.expDiff,
					" ",
					Translate.l("user.exp")
				});
				this.currentUser.Score += this.expPerDec;
			}
			else
			{
				this.currentUser.Score = this.nextUser.Score;
				base.getGO("RacePriceLabels/ExpLabel").SetActive(false);
			}
			if (this.tdollarsDiff > 0)
			{
				this.continueLoading = true;
				base.getLabel("RacePriceLabels/TDollarsLabel").text = "+" + Utils.formatCurrency((double)this.tdollarsDiff, 0);
				this.currentUser.Money += this.tdollarsPerDec;
			}
			else
			{
				this.currentUser.Money = this.nextUser.Money;
				base.getGO("RacePriceLabels/TDollarsLabel").SetActive(false);
			}
			// All three counts are done: the server values become the shared user and are saved,
			// and the driver's race count rises only on the first finish.
			if (!this.continueLoading)
			{
				this.refreshPrices = false;
				common.model.MUser.getInstance().copyFrom(this.nextUser, true);
				CurrentUserParameters.getInstance().saveCurrentUser();
				if (this.onlyFirstTime) common.model.MTalentScout.getInstance().getDriver().NumRaces++;
				CurrentUserParameters.getInstance().saveCurrentTalentScout();
				this.finishPreviousAnimation = true;
			}
			// Runs in the same tick as a first finish, showing the score grid once and clearing
			// onlyFirstTime.
			if (this.finishPreviousAnimation && !this.continueLoading && this.onlyFirstTime)
			{
				ResultsPanelManager.getInstance().initScoreGrid();
				this.refreshPrices = false;
				this.finishPreviousAnimation = false;
				this.onlyFirstTime = false;
			}
			this.refreshUserData();
		}
	}

	private void refreshScoreProgBar()
	{
		// Fraction of the current level done: (score − level minimum) / (level maximum − level
		// minimum).
		base.getProgress("LeftWrapper/UserStatusWrapper/LevelProgBar").value = (float)(this.currentUser.Score - common.model.MUser.getExpMinByLv(this.currentUser.Level)) / (float)(common.model.MUser.getExpMaxByLv(this.currentUser.Level) - common.model.MUser.getExpMinByLv(this.currentUser.Level));
		if (this.currLevel != this.currentUser.Level)
		{
			base.getLabel("LeftWrapper/UserStatusWrapper/LevelLabel").text = Translate.l("user.lvl") + " " + this.currentUser.Level;
		}
	}

	private void OnDestroy()
	{
		// Cleared so getInstance returns null once this screen is gone.
		RaceResultHUDWrapper.instance = null;
	}
}
