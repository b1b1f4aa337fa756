/*
 * Button handlers and modal contents for component upgrade and repair, driver condition skipping,
 * friend invitation and a small configurable popup. Each button script plays a sound on click,
 * then calls a ComponentModalMain method, passing its CompType where the action is per component.
 * Start buttons also close their ModalWindow when one is set. DriverTrainingsMain and
 * InviteFriendsModal derive from ModalContentBase, which requires two worker callbacks that both
 * leave empty. MiniModal builds its popup in init from public fields and attaches a
 * MiniModalButtonScript that forwards clicks to the supplied callback.
 */
using common.model;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ConfirmUpgradeComponentButton : MonoBehaviour
{
    public ComponentModalMain main;
    public common.model.MQRComponent.CompType type;
   
    public void OnClick()
    {
        SoundManager.playFX(soundFX.buttonStandard, false, false);
        CustomButton button = base.gameObject.GetComponent<CustomButton>();
        MQRComponent currentComponentByType = ChiefMechanic.getInstance().getComponentByType(this.type);
        MQRComponent possibleComponentByType = ChiefMechanic.getInstance().getPossibleComponentByType(this.type);
        // The upgrade is refused when the button is disabled or when sameComponent reports that
        // the possible component matches the current one; in that case only a log line is written
        // and main is not called.
        if (button.disabled || currentComponentByType.sameComponent(possibleComponentByType))
        {
            Debug.Log("minimodal: non puoi fare l\'upgrade senza aumentare le skill");
        }
        else
        {
            this.main.ConfirmUpgradeComponent();
        }
    }
}


public class SkipUpgradeComponentButton : MonoBehaviour
{
   public ComponentModalMain main;
   public common.model.MQRComponent.CompType type;
   
   public void OnClick()
   {
      SoundManager.playFX(soundFX.buttonStandard, false, false);
      ComponentModalMain.SkipUpgradeComponent(this.type, true);
   }
}


public class StartUpgradeModalButton : MonoBehaviour
{
   public ComponentModalMain main;
   public ModalWindow modal;
   public common.model.MQRComponent.CompType type;
   
   public void OnClick()
   {
      SoundManager.playFX(soundFX.buttonSpecial, false, false);
      // The second argument is true only when a main reference is assigned, so the static call
      // learns whether this button sits inside the component modal.
      ComponentModalMain.StartUpgradingComponent(this.type, this.main != null);
      // modal is optional; without one the window stays open after the upgrade starts.
      if (this.modal != null)
      {
         this.modal.close();
      }
   }
}


public class ConfirmRepairComponentButton : MonoBehaviour
{
   public ComponentModalMain main;
   public common.model.MQRComponent.CompType type;
   
   public void OnClick()
   {
      SoundManager.playFX(soundFX.buttonStandard, false, false);
        CustomButton button = base.gameObject.GetComponent<CustomButton>();
      bool isUpgrading = ChiefMechanic.getInstance().getMechanicByType(this.type).isUpgrading();
      // Repair is blocked only when both hold: an upgrade is running and the button is disabled.
      if (isUpgrading && button.disabled)
      {
            Debug.Log("minimodal: non puoi riparare mentre \"upgradi\"! skippa l'upgrade!");
      }
      else
      {
         this.main.ConfirmRepairComponent();
      }
   }
}


public class SkipRepairComponentButton : MonoBehaviour
{
   public ComponentModalMain main;
   public common.model.MQRComponent.CompType type;
   
   public void OnClick()
   {
      SoundManager.playFX(soundFX.buttonStandard, false, false);
      ComponentModalMain.SkipRepairCar(true);
   }
}


public class StartRepairModalButton : MonoBehaviour
{
   public ComponentModalMain main;
   public ModalWindow modal;

   public void OnClick()
   {
      SoundManager.playFX(soundFX.buttonSpecial, false, false);
      // As with the upgrade start button, the flag passed is whether main is assigned.
      ComponentModalMain.StartRepairCar(this.main != null);
      if (this.modal != null)
      {
         this.modal.close();
      }
   }
}

public class DriverTrainingsMain : ModalContentBase
{
    private MDriver currentDriver;
    public GameObject plusMinusUpgradeButton;
    public GameObject startUpgradeButton;
    public GameObject skipUpgradeButton;
    public GameObject speedUpUpgradeButton;
    public UIRoundedLoader upgradingLoader;
    public ModalWindow modal;
    public GameObject upgradeModal;
    /// <summary>
    /// Static singleton set in Awake; getInstance returns null before any instance has awakened,
    /// and each newly awakened instance replaces the previous one.
    /// </summary>
    private static DriverTrainingsMain instance;
    private UIRoundedLoader roundedLoader;

   public static DriverTrainingsMain getInstance()
   {
      return DriverTrainingsMain.instance;
   }

   private void Awake()
   {
      DriverTrainingsMain.instance = this;
   }

   /// <summary>
   /// Spends credits to refill the current talent-scout driver's energy. If the cost exceeds the
   /// user's credits, the buy-credits modal opens and no request is sent. The instance is returned
   /// at once; the server reply arrives later through the callback.
   /// </summary>
   public static DriverTrainingsMain SkipConditionTime()
   {
      if (MTalentScout.getInstance().CurrentDriver.getCreditsToTotalEnergy() > MUser.getInstance().Credits)
      {
         ModalManager.showBuyModal(true, Translate.l("market.title.credits"));
      }
      else
      {
         ServerRequest.getInstance().sendSkipConditionDriver(new NetworkCallback<MUser>(delegate(MUser obj, ServerPacket<MUser> response, string json)
         {
            // Local state changes only if the server reports success and spendUserCredits
            // succeeds. The cost is recomputed from the driver when the reply arrives, so it
            // reflects the energy at that moment rather than at the click.
            if (response.isResultOp() && CurrentUserParameters.getInstance().spendUserCredits(MTalentScout.getInstance().CurrentDriver.getCreditsToTotalEnergy()))
            {
               MTalentScout.getInstance().CurrentDriver.setMaxEnergy();
               // The server's user object is copied into the local user singleton; the UI refresh
               // runs only when a data manager exists.
               MUser.getInstance().copyFrom(obj, true);
               if (GUIDataManager.getInstance() != null)
               {
                  GUIDataManager.getInstance().refreshUserData();
               }
               // Records the skip as an analytics event, only on the success path.
               AmazonInsights.registerCustomEvent("driverCondition", new KeyValuePair<string, string>("skipped", "True"));
            }
         }), null);
      }
      return DriverTrainingsMain.getInstance();
   }

   public override void onWorkerWorking(MWorker w)
    {
    }

  public override void onWorkerFinish(MWorker w)
    {
    }
}

public class InviteFriendsModal : ModalContentBase
{
   public GameObject userlinePrefab;

   public UIScrollView panel;
   public UIGrid challengeList;
   public UIToggle[] tabs;
   public MRaceHistoryElement[] currentList;
   public List<MRaceHistoryElement> friendsList;

   private int lastSelectedTabId;

   public static string MODAL_ID = "inviteFriendsModal";

   public override void onWorkerWorking(MWorker w)
   {
   }

   public override void onWorkerFinish(MWorker w)
   {
   }

   private void OnEnable()
   {
   }

   private void OnDisable()
   {
   }

   private void OnDestroy()
   {
      // CheckFriends may be waiting for a login; a destroyed modal no longer answers it.
      FacebookManager.sessionOpenedEvent -= new Action(this.CheckFriends);
   }

   /// <summary>
   /// The friend list loads as soon as the modal starts.
   /// </summary>
   private void Start()
   {
        CheckFriends();
   }

   public void initModal()
   {
   }

   /// <summary>
   /// Waiting for the end of the frame lets the grid's new rows be laid out before a collider is
   /// added to the list.
   /// </summary>
   private IEnumerator UpdateCollider()
   {
      yield return new WaitForEndOfFrame();
      NGUITools.AddWidgetCollider(this.challengeList.gameObject);
      yield break;
   }

   /// <summary>
   /// fbids and names are parallel arrays; names needs at least as many entries as fbids or
   /// indexing throws. Existing rows are destroyed first, so repeated calls replace rather than
   /// append. With zero ids the grid stays empty and no repositioning or collider update runs.
   /// </summary>
   public void PopulateRows(string[] fbids, string[] names)
    {
        Utils.DestroyAllChild(challengeList.transform);
      for (int i = 0; i < fbids.Length; i++)
      {
         GameObject row = NGUITools.AddChild(this.challengeList.gameObject, this.userlinePrefab);
         row.name = "ROW" + i;
         FinderBaseClass rowFinder = row.GetComponent<FinderBaseClass>();
         rowFinder.getLabel("UserName").text = names[i];
         this.setFBTexture(rowFinder.getTexture("UserTexture"), string.Empty + fbids[i]);
      }
      if (fbids.Length > 0)
      {
         this.ResetPanelPosition();
         base.StartCoroutine(this.UpdateCollider());
      }
   }

   private void setFBTexture(UITexture texture, string id)
    {
        // Any exception thrown while applying the fetched image is swallowed, so a failed
        // assignment leaves that row without a picture instead of breaking the callback.
        FacebookExtended.instance.fetchProfileImageForUserId(id, delegate (Texture2D t) {
            try {
                texture.mainTexture = t;
                texture.depth += 1;
            }
            catch (Exception) {
            }
        }, "?width=50&height=50");

   }

   private void ResetPanelPosition()
   {
      this.challengeList.Reposition();
      this.panel.ResetPosition();
      this.challengeList.Reposition();
   }

   /// <summary>
   /// Clears the rows, then requests friends who use the app. On failure it subscribes itself to
   /// the session-opened event and starts a dialog login with read permissions, so a successful
   /// login runs CheckFriends again.
   /// </summary>
   public void CheckFriends()
   {
       Utils.DestroyAllChild(challengeList.transform);
      // Unsubscribing first keeps the handler from being registered twice when CheckFriends runs
      // again from the event; removing a handler that is not subscribed does nothing.
      FacebookManager.sessionOpenedEvent -= new Action(this.CheckFriends);

      FacebookExtended.instance.GetFBFriendsIdAppUsers(MUser.getInstance().FacebookId, 0, delegate(string[] fbids, string[] names)
      {
         this.PopulateRows(fbids, names);
      }, delegate(string f)
      {
         FacebookManager.sessionOpenedEvent += new Action(this.CheckFriends);
         FacebookAndroid.setSessionLoginBehavior(FacebookSessionLoginBehavior.ForceDialogAuth);
         FacebookAndroid.loginWithReadPermissions(new string[]
         {
            "email",
            "user_likes",
            "user_friends"
         });
      });
   }
}

public class MiniModal : FinderBaseClass
{
   public enum MiniModalButtonType
   {
      simple,
      credits,
      tdollars
   }

   public string text;

   public string buttonLabel;

   public int price;

   public MiniModal.MiniModalButtonType buttonType;

   public Callback click;

   public bool closeButton;

   /// <summary>
   /// Hides both button variants, picks one by buttonType, with credits and tdollars sharing the
   /// currency button, replaces any earlier MiniModalButtonScript and shows the button only when
   /// click is set. Labels are filled even when the button stays hidden.
   /// </summary>
   public void init() {
        this.getGO("CloseButton").SetActive(this.closeButton);
        this.getGO("Buttons/SimpleButton").SetActive(false);
        this.getGO("Buttons/CurrencyButton").SetActive(false);

        UnityEngine.GameObject button = null;
       switch (this.buttonType)
        {
       case MiniModal.MiniModalButtonType.simple:
         {
             button = this.getGO("Buttons/SimpleButton");
             break;
         }
       case MiniModal.MiniModalButtonType.credits:
         {
             button = this.getGO("Buttons/CurrencyButton");
             break;
         }
       case MiniModal.MiniModalButtonType.tdollars:
         {
             button = this.getGO("Buttons/CurrencyButton");
             break;
         }
        }

        // Removing the old script before adding a new one keeps a repeated init from leaving two
        // click handlers on the same button; Unity completes the destroy at the end of the frame.
        UnityEngine.Object.Destroy(button.GetComponent<MiniModalButtonScript>());

        if (this.click != null) {
            button.AddComponent<MiniModalButtonScript>().click = this.click;
            button.SetActive(true);
        } else {
            button.SetActive(false);
        }

        switch (this.buttonType)
        {
            case MiniModalButtonType.simple:
                this.getLabel("Buttons/SimpleButton/Label").text = Translate.l(this.buttonLabel);
                break;
            case MiniModalButtonType.credits:
                this.getLabel("Buttons/CurrencyButton/price").text = Utils.formatCurrency(price, 0);
                this.getLabel("Buttons/CurrencyButton/Label").text = Translate.l(this.buttonLabel);
                // The two currency types differ only in this sprite name; the price and label are
                // set the same way.
                this.getSprite("Buttons/CurrencyButton/currencySprite").spriteName = "icon-credits";
                break;
            case MiniModalButtonType.tdollars:
                this.getLabel("Buttons/CurrencyButton/price").text = Utils.formatCurrency(price, 0);
                this.getLabel("Buttons/CurrencyButton/Label").text = Translate.l(this.buttonLabel);
                this.getSprite("Buttons/CurrencyButton/currencySprite").spriteName = "icon-turbodollar";
                break;
        }
        this.getLabel("text").text = Translate.l(this.text);
    }

    /// <summary>
    /// Start hides both variants again and then runs init, so fields set before Start take effect;
    /// calling init later rebuilds the popup from the current fields.
    /// </summary>
    private void Start() {
        this.getGO("Buttons/CurrencyButton").SetActive(false);
        this.getGO("Buttons/SimpleButton").SetActive(false);
        this.init();
    }

}

public class MiniModalButtonScript : MonoBehaviour
{
   public Callback click;
   
   /// <summary>
   /// click is not checked for null here; init adds this script only when click is set.
   /// </summary>
   private void OnClick()
   {
      SoundManager.playFX(soundFX.buttonStandard, false, false);
      this.click.Invoke();
   }
}

/// <summary>
/// Base for modal contents; each subclass must implement handlers for a worker that is working and
/// for one that has finished.
/// </summary>
public abstract class ModalContentBase : FinderBaseClass
{
   public abstract void onWorkerWorking(MWorker w);

   public abstract void onWorkerFinish(MWorker w);
}
