/*
 * Runs the quick-race track selection screen. Choosing a track shows its details, and goToRaceRoom
 * sends a SUBSCRIBE request over the socket; server callbacks then supply the race, its users and
 * a countdown. The callbacks leave the UI alone and only set fields: lastData, countDownTimeStamp,
 * currentRaceId, and flags such as changeToAssembly, returnToRaceRoom, returnToMain and
 * searchAgain. FixedUpdate reads those fields and acts on them by refreshing the player list,
 * resubscribing or changing scene. A static instance is set in Awake and cleared in OnDestroy. If
 * the socket fails to open, the callbacks are cleared and a modal offers a retry that runs
 * initSocket again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using viewer.model;
using common.model;

public class LevelSelectionManager : FinderBaseClass
{

    public enum searchingStatus
    {
        idle,
        searchingRace,
        waitingPlayers
    }

    public searchingStatus lastStatus;
    public searchingStatus currentStatus;
    /// <summary>
    /// Links each map to its level object. Awake fills it with two entries, and showLevel indexes
    /// it directly, so a map missing from it throws KeyNotFoundException.
    /// </summary>
    private Dictionary<MapSelectionButton.maps, GameObject> levels = new Dictionary<MapSelectionButton.maps, GameObject>();
    /// <summary>
    /// -1 means no track is selected; setCurrentTrack switches between this and a track id.
    /// </summary>
    public int currentSelectedTrack = -1;
    protected int currentSelectedLevel = 1;

    protected int levelNumber = 1;
    public MTrack selectedTrack;
    public string currentRaceId = "";
    protected MRaceUser[] lastData;

    protected bool changeToAssembly;
    protected bool returnToRaceRoom;
    protected float lastTimeCheck = 0;

    protected bool returnToMain;
    /// <summary>
    /// When countDown has reached this value or gone below it at the once-a-second check,
    /// FixedUpdate closes the socket and shows a connection error.
    /// </summary>
    protected const int countDownTimeout = -10;
    protected int countDown = 0;
    /// <summary>
    /// The absolute deadline, set to the current timestamp plus the delta the server sends with
    /// each race update.
    /// </summary>
    protected double countDownTimeStamp = -1;
    protected string trackBaseString = "LeftSide/TrackDetailsWrapper";
    protected bool searchAgain;
    /// <summary>
    /// Set only by the openSocket callback, and goToRaceRoom will not start a search without it.
    /// </summary>
    protected bool socketReady = false;

    protected static LevelSelectionManager instance = null;
    public static LevelSelectionManager getInstance()
    {
        return instance;
    }

    /// <summary>
    /// Resets the user's race selection to a quick race with no race chosen. The two levels are
    /// registered before showLevel, which needs them in the dictionary.
    /// </summary>
    public void Awake()
    {
        instance = this;
        MUser.getInstance().CurrentSelectedRace = null;
        MUser.getInstance().CurrentRaceId = "";
        MUser.getInstance().CurrentRaceType = (int)MRace.RaceType.quick_race;

        levels.Add(MapSelectionButton.maps.europe, getGO("LevelsWrapper/Level1"));
        levels.Add(MapSelectionButton.maps.southAmerica, getGO("LevelsWrapper/Level2"));
        showLevel(CurrentUserParameters.lastLevelSelected);
    }

    void OnDestroy()
    {
        instance = null;
    }

    // Use this for initialization
    void Start()
    {
        socketReady = false;
        searchAgain = false;
        for (int i = 0; i < levelNumber; i ++)
        {
            getGO("LevelsWrapper/Level" + (i + 1));
        }
        getGO("LeftSide/TrackDetailsWrapper");
        // The race room and its timer start hidden, along with the five player slots that
        // refreshUserList fills.
        getGO("LeftSide/TrackDetailsWrapper/TimingWrapper").SetActive(false);
        getGO("RaceRoomWrapper").SetActive(false);
        getGO("RaceRoomWrapper/PlayerList");
        getGO("RaceRoomWrapper/SearchingCont");
        for (int i = 0; i < 5; i ++)
        {
            getGO("RaceRoomWrapper/PlayerList/Player" + (i + 1)).SetActive(false);
        }
        // The no-selection panel is shown first, and then the socket is opened.
        refreshLevelAndTrackSelection();
        initSocket();
    }

    protected void initSocket()
    {
        // Registers the handlers and opens the socket only while it is not marked ready and a
        // socket instance exists.
        if (!socketReady && socket.getInstance() != null)
        {
            // The server confirms the subscription. The users are stored for FixedUpdate, the
            // deadline is set, the image and scene are copied from the local track catalog onto
            // the race's track, and the race is recorded.
            socket.getInstance().setCallback("SUBSCRIBED", delegate(string json){
                if (Client.debug)
                {
                    Debug.Log("CALLBACK SUBSCRIBED " + json);
                }
                ServerPacket<MRaceAndUsers> packet = JsonMapper.ToObject<ServerPacket<MRaceAndUsers>>(json);
                if (packet.isResultOp())
                {
                    MRaceAndUsers data = packet.Data;
                    lastData = data.users;
                    countDownTimeStamp = Utils.TimestampNow() + data.race.getDelta();
                    MRace race = data.race;
                    MTrack track = Tracks.getTrackById(race.getTrack().getId());
                    race.getTrack().setImage(track.getImage());
                    race.getTrack().setTrackScene(track.getTrackScene());
                    MUser.getInstance().CurrentSelectedRace = race;
                    currentRaceId = race.getId();
                }
            });

            // Another user joined. The list and the deadline are refreshed, and the race is
            // adopted only if no race id is recorded yet.
            socket.getInstance().setCallback("NEW_USER_SUB", delegate(string json) {
                if (Client.debug)
                {
                    Debug.Log("CALLBACK NEW_USER_SUB");
                }
                ServerPacket<MRaceAndUsers> packet = JsonMapper.ToObject<ServerPacket<MRaceAndUsers>>(json);
                if (packet.isResultOp())
                {
                    MRaceAndUsers data = packet.Data;
                    lastData = data.users;
                    countDownTimeStamp = Utils.TimestampNow() + data.race.getDelta();
                    if (string.IsNullOrEmpty(currentRaceId))
                    {
                        countDownTimeStamp = Utils.TimestampNow() + data.race.getDelta();
                        MRace race = data.race;
                        MTrack track = Tracks.getTrackById(race.getTrack().getId());
                        race.getTrack().setImage(track.getImage());
                        race.getTrack().setTrackScene(track.getTrackScene());
                        MUser.getInstance().CurrentSelectedRace = race;
                        currentRaceId = race.getId();
                    }
                }
            });

            // A user left, so only the stored list and the deadline are refreshed.
            socket.getInstance().setCallback("UNSUBSCRIBED_USER", delegate(string json) {
                if (Client.debug)
                {
                    Debug.Log("CALLBACK UNSUBSCRIBED_USER");
                }
                ServerPacket<MRaceAndUsers> packet = JsonMapper.ToObject<ServerPacket<MRaceAndUsers>>(json);
                if (packet.isResultOp())
                {
                    MRaceAndUsers data = packet.Data;
                    lastData = data.users;
                    countDownTimeStamp = Utils.TimestampNow() + data.race.getDelta();
                }
            });

            // This client's unsubscribe went through. The selection is cleared and FixedUpdate is
            // told to return to the main menu.
            socket.getInstance().setCallback("UNSUBSCRIBED", delegate(string json){
                currentSelectedTrack = -1;
                currentRaceId = "";
                returnToMain = true;
            });

            // Acts only on a status change for the recorded race, and flags the move to the
            // regulations scene.
            socket.getInstance().setCallback("CHANGE_STATUS_RACE", delegate(string json){
                if (Client.debug)
                {
                    Debug.Log("Change Status Race " + currentRaceId);
                }
                JsonData data = JsonMapper.ToObject<JsonData>(json);
                if (currentRaceId == data["race"].ToString())
                {
                    changeToAssembly = true;
                }
            });
            
            // An abort of the recorded race sends the screen back to searching through
            // goToRaceRoom.
            socket.getInstance().setCallback("ABORTED", delegate(string json){
                JsonData data = JsonMapper.ToObject<JsonData>(json);
                if (currentRaceId == data["race"].ToString())
                {
                    returnToRaceRoom = true;
                }
            });

            socket.getInstance().setCallback("ERROR", delegate(string json) {
                JsonData data = JsonMapper.ToObject<JsonData>(json);
                if (Client.debug)
                {
                    Debug.Log("SOCKET: error " + (int)data["errorCode"]);
                }
                // Error code 1008 asks FixedUpdate for a new subscription one second later; other
                // codes are only logged.
                if ((int)data["errorCode"] == 1008)
                {
                    searchAgain = true;
                }
            });

            socket.getInstance().openSocket(delegate (bool ready)
            {
                socketReady = ready;
                if (!socketReady)
                {
                    // Clearing the callbacks on failure leaves socketReady false, so the retry's
                    // call to initSocket passes its guard and registers them again.
                    socket.getInstance().clearCallbacks();
                    ModalManager.showMiniModal("alert.noInternet.title", "alert.noInternet.message", "alert.noInternet.button", MiniModal.MiniModalButtonType.simple, delegate()
                    {
                        ModalManager.getInstance().closeLast();
                        initSocket();
                    }, false);
                }
            });
        }
    }

    public void refreshLevelAndTrackSelection()
    {
        getGO("LevelsWrapper/Level" + (currentSelectedLevel));
        // Exactly one of the details panel and the no-selection panel is visible.
        getGO("LeftSide/TrackDetailsWrapper").SetActive(currentSelectedTrack!= -1);
        getGO("LeftSide/trackNoSelectionDetailsWrapper").SetActive(currentSelectedTrack == -1);
        if (currentSelectedTrack != -1)
        {
            selectedTrack = Tracks.getTrackById(currentSelectedTrack);
            mapTrackToGUI(selectedTrack, trackBaseString);
        }
    }

    protected void refreshUserList(MRaceUser[] users)
    {
        // The first update of a search switches to waitingPlayers and swaps the searching
        // indicator for the player list.
        if (currentStatus != searchingStatus.waitingPlayers)
        {
            currentStatus = searchingStatus.waitingPlayers;
            displayPlayers();
        }
        // Fills up to five slots. Your own user gets the background sprite and the others get the
        // line sprite. The count label shows the full number of users even when more than five
        // exist; for example, 3 users turn on slots 1 to 3, hide 4 and 5, and show "3".
        for (int i = 0; i < 5; i++)
        {
            if (i < users.Length)
            {
                bool myUser = users[i].UserId == MUser.getInstance().Id;
                getGO("RaceRoomWrapper/PlayerList/Player" + (i + 1)).SetActive(true);
                getLabel("RaceRoomWrapper/PlayerList/Player" + (i + 1) + "/Name").text = users[i].UserName;
                getLabel("RaceRoomWrapper/PlayerList/Player" + (i + 1) + "/Level").text = Translate.l("user.tp") + " " + users[i].TP;
                getSprite("RaceRoomWrapper/PlayerList/Player" + (i + 1) + "/Sprite (bg)").gameObject.SetActive(myUser);
                getSprite("RaceRoomWrapper/PlayerList/Player" + (i + 1) + "/Sprite (line)").gameObject.SetActive(!myUser);
            }
            else
            {
                getGO("RaceRoomWrapper/PlayerList/Player" + (i + 1)).SetActive(false);
            }
        }
        getLabel("RaceRoomWrapper/PlayerList/LoadingCont/currPlayerLabel").text = "" + users.Length;
    }

    protected void displayPlayers()
    {
        getGO("RaceRoomWrapper/PlayerList").SetActive(true);
        getGO("RaceRoomWrapper/SearchingCont").SetActive(false);
    }

    protected void mapTrackToGUI(MTrack t, string baseString = "LeftSide/TrackDetailsWrapper")
    {
        // Loads the circuit texture from Resources using the track's image name.
        getTexture(baseString + "/circuitTexture").mainTexture = (Texture2D)Resources.Load("Textures/CircuitAndMaps/" + t.getImage());

        getLabel(baseString + "/BendsNumLabel").text = t.getBends() + "%";
        getLabel(baseString + "/LapNumLabel").text = t.getLaps() + "";
        getLabel(baseString + "/TrackName").text = Translate.l(t.getName());
    }

    public virtual void setCurrentTrack(int trackId)
    {
        // Selecting the track that is already selected clears the selection.
        if (currentSelectedTrack == trackId)
        {
            currentSelectedTrack = -1;
        }
        else
        {
            currentSelectedTrack = trackId;
        }
        refreshLevelAndTrackSelection();
    }

    public void goToRaceRoom()
    {
        // Without a ready socket, only a modal is shown, and unlike the one in initSocket it has
        // no retry.
        if (socketReady)
        {
            currentStatus = searchingStatus.searchingRace;
            getGO("LevelsWrapper").SetActive(false);
            getGO("RaceRoomWrapper").SetActive(true);
            getGO("LeftSide/TrackDetailsWrapper/Button").SetActive(false);
            getGO("LeftSide/TrackDetailsWrapper/TimingWrapper").SetActive(true);
            getGO("RaceRoomWrapper/PlayerList").SetActive(false);
            getGO("RaceRoomWrapper/SearchingCont").SetActive(true);
            StartCoroutine(startSearching());
        }
        else
        {
            ModalManager.showMiniModal("alert.noInternet.title", "alert.noInternet.message", "alert.noInternet.button", MiniModal.MiniModalButtonType.simple, delegate()
            {
                ModalManager.getInstance().closeLast();
            }, false);
        }
    }

    /// <summary>
    /// Waits s seconds (0 when called from goToRaceRoom, 1 on the error retry), then sends
    /// "SUBSCRIBE " followed by a JSON object with the user id, the track id under "city", and the
    /// current car's list.
    /// </summary>
    public IEnumerator startSearching(float s = 0)
    {
        yield return new WaitForSeconds(s);
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        JsonWriter writer = new JsonWriter(sb);
        writer.WriteObjectStart();
        writer.WritePropertyName("user");
        writer.Write(MUser.getInstance().Id);
        writer.WritePropertyName("city");
        writer.Write(currentSelectedTrack.ToString(), true);
        writer.WritePropertyName("cList");
        writer.Write(ChiefMechanic.getInstance().CurrentCar.getClistJson(), false);
        writer.WriteObjectEnd();
        socket.getInstance().writeSocket("SUBSCRIBE " + sb.ToString());
    }

    public void unsubscribe()
    {
        // Sends the request only when a race is recorded; the server's UNSUBSCRIBED reply then
        // leads back to the main menu.
        if (currentRaceId != "")
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            JsonWriter writer = new JsonWriter(sb);
            writer.WriteObjectStart();
            writer.WritePropertyName("user");
            writer.Write(MUser.getInstance().Id);
            writer.WritePropertyName("city");
            writer.Write(currentSelectedTrack.ToString(), true);
            writer.WritePropertyName("race");
            writer.Write(currentRaceId, true);
            writer.WriteObjectEnd();
            socket.getInstance().writeSocket("UNSUBSCRIBE " + sb.ToString());
        }
    }

    /// <summary>
    /// Flags are handled in a fixed order: retry the search, return to the main menu, go back to
    /// the race room, refresh the user list, change to the regulations scene, and finally update
    /// the countdown.
    /// </summary>
    void FixedUpdate()
    {
        if (searchAgain)
        {
            searchAgain = false;
            StartCoroutine(startSearching(1));
        }
        if (returnToMain)
        {
            returnToMain = false;
            MenuScenesManager.getInstance().changingSceneTo(MenuScenesManager.Scene.mainmenu);
            socket.getInstance().closingSocket();
            // Stops this pass once the scene change to the main menu has started.
            return;
        }
        if (returnToRaceRoom)
        {
            returnToRaceRoom = false;
            goToRaceRoom();
        }
        if (lastData != null)
        {
            refreshUserList(lastData);
            lastData = null;
        }
        if (changeToAssembly)
        {
            changeToAssembly = false;
            MUser.getInstance().CurrentRaceId = currentRaceId;
            MUser.getInstance().CurrentRaceType = (int)MRace.RaceType.quick_race;
            MenuScenesManager.getInstance().changingSceneTo(MenuScenesManager.Scene.regulations);
            socket.getInstance().closingSocket();
        }
        if (currentStatus == searchingStatus.waitingPlayers)
        {
            // Runs about once a second; a lastTimeCheck of 0 lets the first pass through at once.
            if (lastTimeCheck == 0 || Time.time - lastTimeCheck >= 1)
            {
                lastTimeCheck = Time.time;
                // This check uses the value left from the previous second, after its decrement.
                if (countDown <= countDownTimeout) {
                    socket.getInstance().closingSocket();
                    ModalManager.showMiniModal("alert.connectionError.title", "alert.connectionError.message", "alert.connectionError.button", MiniModal.MiniModalButtonType.simple, delegate()
                    {
                        MenuScenesManager.getInstance().changingSceneTo(MenuScenesManager.Scene.quick_race);
                    }, true);
                }

                // The time left until the deadline, cut to an int.
                countDown = (int)(countDownTimeStamp - Utils.TimestampNow());

                // Only values of zero or more are shown, so after the deadline the label keeps its
                // last value.
                if (countDown >= 0)
                {
                    getLabel("LeftSide/TrackDetailsWrapper/TimingWrapper/TimerLabel").text = Utils.formatCountDown(countDown);
                }
                // Example: 9 past the deadline gives -9, which becomes -10 here, so the next check
                // shows the error.
                countDown--;
            }
        }
    }

    public LevelSelectionManager showLevel(MapSelectionButton.maps level)
    {
        // Hides every other level, shows the chosen one, and saves it as the last selection. It
        // returns this so calls can be chained.
        foreach (KeyValuePair<MapSelectionButton.maps, GameObject> kvp in levels)
        {
            if (kvp.Key != level)
            {
                kvp.Value.SetActive(false);
            }
        }
        levels[level].SetActive(true);
        CurrentUserParameters.lastLevelSelected = level;
        return this;
    }
}
