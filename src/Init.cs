/*
 * Runs the startup splash. Start applies any pending quality level, begins the expansion file
 * download when needed, and starts a chain of server calls nested in callbacks. Once availability
 * is confirmed, that callback starts the league ranges, buyable items and billing setup chain. In
 * the same callback it restores user data and logs in or creates a user; after a successful livery
 * fetch it saves user and talent scout data and raises proceedToMenu. Update watches that flag,
 * checks the expansion file and opens the main menu, using the scene preloaded in the callback
 * when Client.hasPro is set.
 */
using UnityEngine;
using common.model;
using LitJson;
using System.IO;

public class Init : FinderBaseClass {
	public UISlider progbar;
	public UILabel statusLabel;

	bool newUser;
	
    /// <summary>
    /// Handoff between the livery callback and Update; Update clears it before acting, so the menu
    /// transition runs once per raise.
    /// </summary>
    public bool proceedToMenu = false;
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so getInstance returns null before this object wakes
    /// or after it is destroyed.
    /// </summary>
    private static Init instance = null;
    public static Init getInstance() {
        return instance;
    }

	void Awake() {
        instance = this;
        // Done in Awake because Unity runs every Awake before Start, so the extensions are
        // registered before the server calls made from Start.
        JsonExtend.AddExtensions();

        CurrentUserParameters.lastLevelSelected = MapSelectionButton.maps.europe;
    }

    void OnDestroy() {
        instance = null;
    }

    void Start() {
        Application.targetFrameRate = 30; 

        // check if a settings should be changed (challenge between activities case)
        int newQ = PlayerPrefs.GetInt(CurrentUserParameters.ppQualityToSet,-1);
        // -1 means no change is pending; the key is reset and saved before applying, so a stored
        // level such as 2 is applied on one launch only.
        if(newQ != -1) {
            PlayerPrefs.SetInt(CurrentUserParameters.ppQualityToSet,-1);
            PlayerPrefs.Save();
            QualitySettings.SetQualityLevel(newQ);
        }

        statusLabel.text = string.Empty;
		progbar.value = 0;

		Application.runInBackground = false;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // Starts the expansion download if needed; Update checks that the file exists before the
        // menu opens, once the download had its time.
        this.androidDownloadAdditionalFiles();

        FacebookAndroid.init(false);

        statusLabel.text = Translate.l("splash.initalizingData");
        progbar.value = 0.1f;

        Server s = Server.getInstance();
        // The rest of the startup runs inside this callback, so nothing below needs availability
        // to be rechecked.
        s.checkAvailability(new
                    Callback(delegate() {
                        // update league ranges
                        s.updateLeagueRanges(
                            new Callback(delegate() {
                                    // Nested so that billing setup follows the items request,
                                    // which in turn follows the league ranges request.
                                    s.getBuyableItems(
                                        new Callback(delegate() {
                                            // inizializza la billing di Google Play 
                                            GoogleIAB.init("YOUR_GOOGLE_PLAY_LICENSE_KEY"); 
                                        })
                                    );
                            })
                        );

                        // se abbiamo il pro creiamo subito la loading screen per accelerare il prossimo caricamento
                        if(Client.hasPro) StartCoroutine(MenuScenesManager.getInstance().PrepareLoadAsync(MenuScenesManager.Scene.mainmenu));

                        progbar.value = 0.4f;
                        
                        CurrentUserParameters cup = CurrentUserParameters.getInstance();
                        cup.restoreUserData();

                        // Shared continuation for both createNewUser and login; on a non-result
                        // response it does nothing, leaving proceedToMenu false and the splash in
                        // place.
                        Callback c = new Callback(delegate() {
                            ServerRequest.getInstance().getLiveriesInStore(new NetworkCallback<MCarLivery[]>(delegate(MCarLivery[] obj, ServerPacket<MCarLivery[]> response, string json) {
                                if(response.isResultOp()) {
                                    MQRCar.liveries = obj;
                                    progbar.value = 0.6f;

                                    statusLabel.text = Translate.l("splash.savingUpdates");

                                    CurrentUserParameters.getInstance().saveCurrentUser();
                                    CurrentUserParameters.getInstance().saveCurrentTalentScout();

                                    proceedToMenu = true;
                                }
                            }));
                        });

                        // An Id of -1 means no user in memory, so the stored id and hash are
                        // tried, defaulting to -1 and an empty hash.
                        if(MUser.getInstance().Id == -1) {
                            MUser.getInstance().Id = PlayerPrefs.GetInt("userId",-1);
                            MUser.getInstance().Hash = PlayerPrefs.GetString("userHash", string.Empty);
                        }

                        // Still -1 after the PlayerPrefs fallback means no user was ever stored,
                        // so a new one is created instead of logging in.
                        if(MUser.getInstance().Id == -1) {
                            statusLabel.text = Translate.l("splash.creatingPlayer");
                            s.createNewUser(c);
                        } else {
                            statusLabel.text = Translate.l("splash.contactingServer");
                            s.login(c,false);
                        }
                    })
        );
		progbar.value = 0.2f;

        // Called in Start itself, not inside any server callback.
        MUser.getInstance().processPurchases();
        MUser.getInstance().processRefunds();
    }
	
	void Update () {
		if(proceedToMenu) {
            proceedToMenu = false;

            progbar.value = 0.8f;
			statusLabel.text = Translate.l("splash.loading");

            this.androidCheckExpansionFile();

            // With pro the main menu was already prepared by PrepareLoadAsync in Start's callback
            // and only needs activating; otherwise it is loaded now.
            if(Client.hasPro)
				MenuScenesManager.getInstance().ActivatePreparedLevel(MenuScenesManager.Scene.mainmenu); else
				MenuScenesManager.getInstance().changingSceneTo(MenuScenesManager.Scene.mainmenu);
		}
	}

    void androidCheckExpansionFile() {
        string expPath = GooglePlayOBBDownloader.GetExpansionFilePath();  
        string mainPath = GooglePlayOBBDownloader.GetMainOBBPath(expPath);   
          
        if (!File.Exists(mainPath))  
        {  
            ModalManager.showMiniModal("alert.noExpansionFile.title", "alert.noExpansionFile.message", "alert.noExpansionFile.button", MiniModal.MiniModalButtonType.simple, delegate() {
                      Application.Quit();  
            });
        }
    }

    void androidDownloadAdditionalFiles() {
        string expPath = GooglePlayOBBDownloader.GetExpansionFilePath();       
       
        // A null expansion path is treated as no usable storage, and the modal's button quits the
        // application.
        if (expPath == null)  
        {  
			ModalManager.showMiniModal("alert.noStorageAvailable.title", "alert.noStorageAvailable.message", "alert.noStorageAvailable.button", MiniModal.MiniModalButtonType.simple, delegate() {
				Application.Quit();  
			});
        }  
        else
        {  
            string mainPath = GooglePlayOBBDownloader.GetMainOBBPath(expPath);  
                
            // The download is requested when the main OBB path is null or the file at it does not
            // exist.
            if (mainPath == null || (!File.Exists(mainPath)))  
            {
                GooglePlayOBBDownloader.FetchOBB();  
            }
        }
        
    }
}
