using System.Collections.Generic;
using UnityEngine;
using LitJson;
using common.model;

/// <summary>
/// The game's synchronising calls to the server (start, login, store house, league, push token),
/// sent through ServerRequest's request path. Each callback runs only when the call succeeded; a
/// failure is logged and the callback is not called (callers keep their own timeouts).
/// </summary>
public class Server {

	private static Server instance = null;

	/// <summary>
	/// The store's packs from getBuyableItems (each: sku, type "credits"|"money", amount, price);
	/// null until loaded.
	/// </summary>
	public JsonData BuyableItems { get; private set; }

	private Server() {
	}

	public static Server getInstance() {
		if (instance == null) {
			instance = new Server();
		}
		return instance;
	}

	private static void done(Callback cb) {
		if (cb != null) {
			cb();
		}
	}

	private static void failed(string what, WWW www) {
		Debug.LogWarning("Server." + what + ": " + www.error);
	}

	public void checkAvailability(Callback cb) {
		ServerRequest.getInstance().send<string>("checkAvailability", null, (data, response, json) => {
			if (response.isResultOp()) {
				done(cb);
			} else {
				response.logError();
			}
		}, www => failed("checkAvailability", www));
	}

	/// <summary>
	/// Fills MLeagueManager's Leagues (index = league id).
	/// </summary>
	public void updateLeagueRanges(Callback cb) {
		ServerRequest.getInstance().send<List<League>>("getLeagueRanges", null, (data, response, json) => {
			if (response.isResultOp()) {
				MLeagueManager.getInstance().Leagues = data;
				done(cb);
			} else {
				response.logError();
			}
		}, www => failed("updateLeagueRanges", www));
	}

	public void getBuyableItems(Callback cb) {
		ServerRequest.getInstance().send<JsonData>("getBuyableItems", null, (data, response, json) => {
			if (response.isResultOp()) {
				BuyableItems = data;
				done(cb);
			} else {
				response.logError();
			}
		}, www => failed("getBuyableItems", www));
	}

	/// <summary>
	/// A new account: the user takes the server's Id and Hash (kept in PlayerPrefs "userId" and
	/// "userHash") and is saved, then the store house and buildings are loaded.
	/// </summary>
	public void createNewUser(Callback cb) {
		WWWForm form = new WWWForm();
		form.AddField("deviceId", SystemInfo.deviceUniqueIdentifier);
		ServerRequest.getInstance().send<MUser>("createUser", form, (data, response, json) => {
			if (response.isResultOp()) {
				takeUser(data, false);
				reloadUserData(cb);
			} else {
				response.logError();
			}
		}, www => failed("createNewUser", www));
	}

	/// <summary>
	/// Logs the saved account in and reloads its user, store house and buildings (animate: raise
	/// the user's level/league/turbo-point animations).
	/// </summary>
	public void login(Callback cb, bool animate) {
		ServerRequest.getInstance().send<MUser>("login", null, (data, response, json) => {
			if (response.isResultOp()) {
				takeUser(data, animate);
				reloadUserData(cb);
			} else {
				response.logError();
			}
		}, www => failed("login", www));
	}

	private static void takeUser(MUser data, bool animate) {
		MUser user = MUser.getInstance();
		user.copyFrom(data, animate);
		PlayerPrefs.SetInt("userId", user.Id);
		PlayerPrefs.SetString("userHash", user.Hash);
		PlayerPrefs.Save();
		CurrentUserParameters.getInstance().saveCurrentUser();
	}

	private void reloadUserData(Callback cb) {
		updateStoreHouse(new Callback(delegate() {
			updateBuildings(cb);
		}));
	}

	/// <summary>
	/// The user's driver, candidate, car components and their timers (Utils.assignMStoreHouse).
	/// </summary>
	public void updateStoreHouse(Callback cb) {
		ServerRequest.getInstance().send<MStoreHouse>("getStoreHouse", null, (data, response, json) => {
			if (response.isResultOp()) {
				Utils.assignMStoreHouse(data);
				done(cb);
			} else {
				response.logError();
			}
		}, www => failed("updateStoreHouse", www));
	}

	private void updateBuildings(Callback cb) {
		ServerRequest.getInstance().send<MBuildings>("getBuildings", null, (data, response, json) => {
			if (response.isResultOp()) {
				Utils.assignMBuildings(data);
				done(cb);
			} else {
				response.logError();
			}
		}, www => failed("updateBuildings", www));
	}

	/// <summary>
	/// The user's league, turbo points and new prizes, then the league's reset countdown
	/// (MLeagueManager.CurrentLeague); the rankings button is refreshed when shown.
	/// </summary>
	public void updateCurrentLeague() {
		ServerRequest.getInstance().send<MUser>("getUserLeague", null, (data, response, json) => {
			if (!response.isResultOp()) {
				response.logError();
				return;
			}
			MUser user = MUser.getInstance();
			user.copyFrom(data, true);
			CurrentUserParameters.getInstance().saveCurrentUser();
			if (user.League < 0) {
				return;
			}
			ServerRequest.getInstance().getLeague(user.League, (league, leagueResponse, leagueJson) => {
				if (!leagueResponse.isResultOp()) {
					leagueResponse.logError();
					return;
				}
				MLeagueManager.getInstance().CurrentLeague = league;
				if (RankingsButton.getInstance() != null) {
					RankingsButton.getInstance().refreshData();
				}
			}, www => failed("updateCurrentLeague", www));
		}, www => failed("updateCurrentLeague", www));
	}

	/// <summary>
	/// Sends this device's push token (Client.pushToken).
	/// </summary>
	public void saveNotificationToken() {
		WWWForm form = new WWWForm();
		form.AddField("token", Client.getInstance().pushToken);
		form.AddField("deviceId", SystemInfo.deviceUniqueIdentifier);
		ServerRequest.getInstance().send<string>("saveNotificationToken", form, (data, response, json) => {
			if (!response.isResultOp()) {
				response.logError();
			}
		}, www => failed("saveNotificationToken", www));
	}
}
