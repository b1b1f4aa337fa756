/*
 * Shows the car liveries as a horizontally scrolling carousel of buttons, previews the centred one
 * on the car model, and lets the player buy it, equip it and choose one of its colours.
 * initButtons builds a list with a school livery first and the game's liveries after it, and
 * ShowButtons reorders that list into liveries and creates one button per entry. During a drag or
 * a snap, Update moves any button that leaves one end over to the other end, counts these moves in
 * currentFirstId, and then eases the scroll view onto the nearest slot. LateUpdate keeps the
 * equipped frame over the equipped button. OnEnter and OnLeave start and end a visit, and OnLeave
 * undoes an unconfirmed colour choice.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using common.model;
using UnityEngine;

/// <summary>
/// Attached to each carousel button so that OnEnter can read back the livery the button shows.
/// </summary>
public class LiveryButton : MonoBehaviour {
    public MCarLivery livery;
}

public class LiveryManager : MonoBehaviour {

    /// <summary>
    /// Spacing between buttons in the grid's local units; REAL_BUTTON_PADDING is the spacing used
    /// against world positions and world-space Translate in Update.
    /// </summary>
    private const float BUTTON_PADDING = 220;
    private const float REAL_BUTTON_PADDING = 220 / 360.0F;

    /// <summary>
    /// Index in liveries of the equipped livery; EquipLivery sets it to currentFirstId + 2, and
    /// LateUpdate turns it into a button position.
    /// </summary>
    private int equippedLivery = 2;
    private List<GameObject> liveryButtons;
    private MCarLivery[] availableLiveries;
    private MCarLivery[] liveries;	
    private bool liveriesSynced;
    /// <summary>
    /// Index in liveries of the previewed livery, set by PreviewLivery; ChangeColor writes the
    /// chosen colour slot into that element.
    /// </summary>
    private int currentShowingLiveryArrayPos;
    private int equippedColorSlot;

    /// <summary>
    /// Net count of buttons moved from the left end to the right end, minus those moved the other
    /// way; it is not wrapped, so it can be negative or exceed the number of liveries.
    /// </summary>
    private int currentFirstId;

    private bool isDragging;
    /// <summary>
    /// World x of the first and last buttons when they were created; Update wraps a button once it
    /// passes half a spacing beyond either bound.
    /// </summary>
    private float leftMostXPosition;
    private float rightMostXPosition;
    private float originalPanelPosition = 0;
    /// <summary>
    /// Set by StopDrag to start the snap animation in Update, and cleared once the grid is within
    /// 1.1 units of its target.
    /// </summary>
    private bool outOfPlace;
    /// <summary>
    /// Slot, in units of BUTTON_PADDING, that the scroll view eases towards after a drag.
    /// </summary>
    private int idToTendTo = 0;
    private MQRCar currentCar;
    private MCarLivery currentShowingLivery;

    public VehicleV3 car;
    public UISprite[] swatches;
    public GameObject lockedIcon;
    public GameObject colorSelector;

    private GarageCameraManager camMan;

    public GameObject grid;

    public UIButton buyButton;
    public UIButton equipButton;

    public UISprite equippedFrame;
    public UILabel titleLabel;
    public UILabel infoLabel;

    public GameObject liveryButtonPrefab;

    void Awake() {
        currentCar = ChiefMechanic.getInstance().CurrentCar;
        initButtons();
    }

    public void initButtons() {

        // Without server liveries, nothing is built, and liveries, liveryButtons and camMan stay
        // unset.
        if (MQRCar.liveries != null && MQRCar.liveries.Length > 0) {
            //Clean GameObjects
            for (int j = 0; j < grid.transform.childCount; j++) {
                // Destroys the buttons of any earlier build before the new set is created.
                Destroy(grid.transform.GetChild(j).gameObject);
            }

            // One slot larger than MQRCar.liveries: slot 0 holds a livery built locally from the
            // driver's School, and CopyTo fills slots 1 onward.
            availableLiveries = new MCarLivery[MQRCar.liveries.Length + 1];
            availableLiveries[0] = new MCarLivery(0, MTalentScout.getInstance().getDriver().School.ToString(), -1, -1, 4, new int[6], 0, true);

            liveries = availableLiveries;

            MQRCar.liveries.CopyTo(availableLiveries, 1);
            // getLiveryById searches only MQRCar.liveries and returns a new MCarLivery when
            // nothing matches, so the car's selected colour index is copied onto whichever object
            // it returns.
            currentShowingLivery = getLiveryById(currentCar.CurrentLivery.id);
            if (currentShowingLivery != null) {
                
                currentShowingLivery.selectedColorIndex = currentCar.CurrentLivery.selectedColorIndex;
            }
            ShowButtons();

            // Makes the next LateUpdate place the equipped frame once, even though no drag is
            // running.
            liveriesSynced = true;

            camMan = Camera.main.gameObject.GetComponent<GarageCameraManager>();
        }
    }

    private void ShowButtons() {
        // Allocated before the search because FindLiveryIdInArray loops to liveries.Length, which
        // here equals availableLiveries.Length.
        liveries = new MCarLivery[availableLiveries.Length];
 
        // Searches availableLiveries; when the car's livery is absent, index 0 (the school livery)
        // is used instead.
        int currentId = FindLiveryIdInArray(currentCar.CurrentLivery.id, true);
        if (currentId == -1) {
            currentId = 0;
        }

        for (int i = 0; i < availableLiveries.Length; i++) {
            // Builds liveries as a reordering of availableLiveries through Utils.WrapIdAround,
            // using an offset of currentId - 2.
            liveries[i] = availableLiveries[Utils.WrapIdAround(i, currentId - 2, liveries.Length)];
        }

        liveryButtons = new List<GameObject>();
        currentFirstId = 0;
        originalPanelPosition = grid.transform.parent.position.x;

        int j=0;
        foreach (MCarLivery l in liveries) {
            GameObject newButton = (GameObject)Instantiate(liveryButtonPrefab);
            newButton.layer = LayerMask.NameToLayer("2DLayer");
            // Changing the parent keeps the world scale, so localScale is reset to match the grid.
            newButton.transform.parent = grid.transform;
            newButton.transform.localScale = Vector3.one;

            // Places button j at 220 * (j - 1), so buttons 0, 1 and 2 sit at -220, 0 and 220.
            newButton.transform.localPosition = new Vector3(BUTTON_PADDING * (j - 1), 0, 0);
            // The name holds the button's index in liveries; Update parses it back when a button
            // is centred.
            newButton.name = j.ToString();
            newButton.transform.FindChild("NameText").GetComponent<UILabel>().text = liveries[j].name;
            // The lock is shown when the livery has a league limit below the user's league; the
            // coin is shown only for an unlocked livery the user does not own.
            if (l.leagueLimit < MUser.getInstance().League && l.leagueLimit != -1) {
                newButton.transform.FindChild("Locked").gameObject.SetActive(true);
            }
            else {
                if (!l.owned) {
                    newButton.transform.FindChild("Coin").gameObject.SetActive(true);
                }
            }

            // A texture of -1 marks the school livery, whose icon is loaded by the school name
            // rather than by a texture number.
            if (l.texture == -1) {
                newButton.transform.FindChild("Texture").GetComponent<UITexture>().material = new Material(Shader.Find("Unlit/Transparent Colored"));
                newButton.transform.FindChild("Texture").GetComponent<UITexture>().mainTexture = (Texture2D)Resources.Load("Textures/LiveryIcons/livery" + MTalentScout.getInstance().getDriver().School.ToString().ToLower());
            }
            else {
                newButton.transform.FindChild("Texture").GetComponent<UITexture>().material = new Material(Shader.Find("Unlit/Transparent Colored"));
                newButton.transform.FindChild("Texture").GetComponent<UITexture>().mainTexture = (Texture2D)Resources.Load("Textures/LiveryIcons/livery" + liveries[j].texture);
            }
            newButton.GetComponent<LiveryButton>().livery = l;
            liveryButtons.Add(newButton);
            j++;

        }

        // Recorded only here, so later wrapping uses the positions the buttons had when they were
        // created.
        leftMostXPosition = liveryButtons[0].transform.position.x;
        rightMostXPosition = liveryButtons[liveryButtons.Count - 1].transform.position.x;
    }

    private void StartDrag() {
        isDragging = true;
        outOfPlace = false;
        startDragMousePos = Input.mousePosition; 

        ((GarageCameraManager)MenuCameraManager.getInstance()).stopTouch = true;
    }

    private void StopDrag() {
        ((GarageCameraManager)MenuCameraManager.getInstance()).stopTouch = false;
        isDragging = false;
        // Me aseguro de que mis colliders están bien puestos despues de arrastrar:
        NGUITools.AddWidgetCollider(grid);
        outOfPlace = true;
        // Works out which slot the grid is nearest, e.g. currentFirstId 1 and parent x -300 give
        // -220 + 300 = 80 < 110, so it snaps to slot 1, while parent x -400 gives 180, so it snaps
        // to slot 2.
        float xPos =  - (BUTTON_PADDING * currentFirstId) - grid.transform.parent.localPosition.x;
        idToTendTo = (xPos < 110) ? currentFirstId : currentFirstId + 1;
        
    }

    private Vector3 startDragMousePos;

    void Update() {
        
        if (isDragging || outOfPlace) {

            // Moves the first button a full row's width to the right and appends it to the list,
            // so the list order keeps matching the order on screen.
            while (liveryButtons[0].transform.position.x < leftMostXPosition - (REAL_BUTTON_PADDING/2)) {
                GameObject go = liveryButtons[0];
                go.transform.Translate(new Vector3(liveryButtons.Count * (REAL_BUTTON_PADDING), 0, 0), Space.World);
                liveryButtons.RemoveAt(0);                
                liveryButtons.Add(go);
                currentFirstId++;
            }

            // The mirror case moves the last button a row's width to the left, puts it first in
            // the list and lowers currentFirstId.
            while (liveryButtons[liveryButtons.Count - 1].transform.position.x > rightMostXPosition + (REAL_BUTTON_PADDING/2)) {
                int lastElementIndex = liveryButtons.Count - 1;
                GameObject go = liveryButtons[lastElementIndex];
                go.transform.Translate(new Vector3(-liveryButtons.Count * (REAL_BUTTON_PADDING), 0, 0), Space.World);
                liveryButtons.RemoveAt( lastElementIndex);
                liveryButtons.Insert(0,go);
                currentFirstId--;
            }
        }
        if (outOfPlace) {


            // Equals the target x of -220 * idToTendTo minus the current x, so it is the distance
            // still to go.
            float xPos = -(BUTTON_PADDING * idToTendTo) - grid.transform.parent.localPosition.x;

            // Each frame moves ten times deltaTime of the remaining distance, e.g. a distance of
            // 60 at a deltaTime of 0.016 moves 9.6, so the motion slows as it nears the target.
            grid.transform.parent.GetComponent<UIScrollView>().MoveRelative(new Vector3(Time.deltaTime * xPos * 10, 0, 0));


            if (Mathf.Abs(xPos) < 1.1f) {
                outOfPlace = false;

                // After a snap, the third button in list order is treated as the centred one, and
                // its name gives its index in liveries.
                int centredPos = int.Parse(liveryButtons[2].name);
                PreviewLivery(centredPos);
                ChangeRightPanel();
                NGUITools.AddWidgetCollider(grid);
            }
        }
    }

    void LateUpdate() {
        // LateUpdate runs after Update's wrapping, so the frame follows the buttons' final
        // positions for the frame; liveriesSynced asks for only one placement.
        if (liveriesSynced || outOfPlace || isDragging) {
            Vector3 pos = equippedFrame.transform.position;
            // Offsets the equipped index by the wrap count to find which button in liveryButtons
            // now holds it.
            int selectedPos = Utils.WrapIdAround(equippedLivery, -currentFirstId, liveries.Length);
            
            pos.x = liveryButtons[selectedPos].transform.position.x;
            
            equippedFrame.transform.position = pos;
            liveriesSynced = false;
        }
    }

    private void PreviewLivery(int livId) {
        currentShowingLiveryArrayPos = livId;
        MCarLivery l = liveries[livId];
        // Reloads the car model only when a different livery is shown, and resets the colour slot
        // to that livery's stored index.
        if (l.id != currentShowingLivery.id) {
            currentShowingLivery = l;
            equippedColorSlot = currentShowingLivery.selectedColorIndex;
            car.LoadHull(MTalentScout.getInstance().getDriver().School, true, l.model, l.texture, l.GetSelectedColorHex());
        }
    }

    private void ChangeRightPanel() {
        float ownAlpha = 1.0f;
        //Enable color swatches.
        bool isVisible = true;
        titleLabel.text = currentShowingLivery.name;
        // An owned livery shows the equip button, which is disabled when the livery is already on
        // the car.
        if (currentShowingLivery.owned) {
            lockedIcon.SetActive(false);
            equipButton.gameObject.SetActive(true);
            buyButton.gameObject.SetActive(false);
            infoLabel.text = Translate.l("garage.shop.alreadyOwned");
            if (currentShowingLivery.id == currentCar.CurrentLivery.id) {
                equipButton.isEnabled = false;
            }
            else {
                equipButton.isEnabled = true;
            }


            // An owned school livery dims the swatches and turns off their colliders so no colour
            // can be picked.
            if (currentShowingLivery.texture == -1) {
                //Disable color swatches.
                ownAlpha = 0.2f;
                isVisible = false;
            }
        }
        else {
            equipButton.gameObject.SetActive(false);
            buyButton.gameObject.SetActive(true);
            buyButton.transform.FindChild("Label").GetComponent<UILabel>().text = Utils.formatCurrency(currentShowingLivery.price, 0);
            // A league limit below the user's league locks the livery and disables buying; the
            // label shows the limit plus one, so a limit of 2 reads F3.
            if (currentShowingLivery.leagueLimit != -1 && currentShowingLivery.leagueLimit < MUser.getInstance().League) {
                string reqLeague = (currentShowingLivery.leagueLimit + 1).ToString();
                infoLabel.text = Translate.l("garage.shop.requiredLeague") + " F" + reqLeague;
                lockedIcon.SetActive(true);
                lockedIcon.transform.FindChild("Label").GetComponentInChildren<UILabel>().text = "F" + reqLeague;

                buyButton.isEnabled = false;
            }
            else {
                infoLabel.text = Translate.l("garage.shop.buyLivery");
                lockedIcon.SetActive(false);

                buyButton.isEnabled = true;
            }
        }

        int i = 0;

        // Ids 0, -1 and 11 get no colour selector, and their swatches only have their alpha
        // lowered to 0.2.
        bool selectorEnabled = currentShowingLivery.id != 0 && currentShowingLivery.id != -1 && currentShowingLivery.id != 11;
        colorSelector.gameObject.SetActive(selectorEnabled);
        foreach (UISprite s in swatches) {
            if (selectorEnabled) {
                // Swatch i takes palette[i], so a livery with the selector enabled needs at least
                // as many palette entries as there are swatches.
                string hex = MCarLivery.colorValues[currentShowingLivery.palette[i]];
                Color fullAlpha = Utils.HexToColor(hex);
                fullAlpha.a = ownAlpha;
                s.color = fullAlpha;
            } 
            else {
                Color fullAlpha = s.color;
                fullAlpha.a = 0.2f;
                s.color = fullAlpha;
            }
            if (selectorEnabled && i == currentShowingLivery.selectedColorIndex) {
                colorSelector.transform.position = s.transform.position;
            }    
            // Colliders stay on unless the owned school livery is shown, including for liveries
            // that are not owned.
            s.transform.parent.GetComponent<BoxCollider>().enabled = isVisible;
            i++;
        }
        
    }

    /// <summary>
    /// Compares livery ids, not textures, and returns the first matching index or -1; the second
    /// argument chooses availableLiveries instead of liveries.
    /// </summary>
    private int FindLiveryIdInArray(int textureId, bool fromTempArray = false) {
        for (int i = 0;i < liveries.Length;i++) {
            int liveryID = fromTempArray ? availableLiveries[i].id : liveries[i].id;
            if (liveryID == textureId) {
                return i;
            }
        }
        return -1;
    }

    private void EquipLivery(bool revertToEquipped) {                
        if (Client.debug) {
            Debug.Log("EquipLivery => " + revertToEquipped);
        }
        if (!revertToEquipped) {
            currentCar.CurrentLivery = currentShowingLivery;
            currentCar.CurrentLivery.selectedColorIndex = equippedColorSlot;            
            // The shown livery sits in slot 2 of the list, so its index in liveries is counted
            // from currentFirstId.
            equippedLivery = currentFirstId + 2;
        }
        else {
            // A colour tried on the equipped livery was written into that same object: the saved one
            // is put back, on the car too.
            currentCar.CurrentLivery.selectedColorIndex = PlayerPrefs.GetInt(CurrentUserParameters.ppUserLiveryColor, -1);
            equippedColorSlot = currentCar.CurrentLivery.selectedColorIndex;
            car.ChangeColor(currentCar.CurrentLivery.GetSelectedColorHex());
        }

        // Previews the equipped livery again, which on a revert can reload the car model if
        // another livery was being shown.
        int selectedPos = Utils.WrapIdAround(equippedLivery, 0, liveries.Length);
        
        PreviewLivery(selectedPos);
        // Both ChiefMechanic cars get the same livery object before it is saved.
        ChiefMechanic.getInstance().CurrentCar.CurrentLivery = currentCar.CurrentLivery;
        ChiefMechanic.getInstance().PossibleCar.CurrentLivery = currentCar.CurrentLivery;
        CurrentUserParameters.getInstance().saveChiefMechanic();
        liveriesSynced = true;
        equipButton.isEnabled = false;
    }

    private void ChangeColor(int colorSlotId) {
        equippedColorSlot = colorSlotId;
        Color c = Color.white;

        // A colour slot outside the palette leaves the car white and does not move the selector.
        if (currentShowingLivery.palette.Length > 0 && equippedColorSlot < currentShowingLivery.palette.Length && equippedColorSlot >= 0) {
            int colorId = currentShowingLivery.palette[equippedColorSlot];
            colorSelector.transform.position = swatches[equippedColorSlot].transform.position;
            c = Utils.HexToColor(MCarLivery.colorValues[colorId]);
        }

        car.ChangeColor(c);

        // Equip is enabled only when the colour slot or the livery differs from what the car
        // already has.
        if (equippedColorSlot != currentCar.CurrentLivery.selectedColorIndex || currentCar.CurrentLivery.id != currentShowingLivery.id) {
            equipButton.isEnabled = true;
        }
        else {
            equipButton.isEnabled = false;
        }
        // Writes into the shared livery object that PreviewLivery made currentShowingLivery, so
        // the choice stays attached to that livery.
        liveries[currentShowingLiveryArrayPos].selectedColorIndex = colorSlotId;
    }

    public void OnEnter() {
        
        // Chooses the livery shown in slot 2 for the current wrap count.
        int selectedPos = Utils.WrapIdAround(currentFirstId, 2, liveries.Length);

        // Unity can stop a coroutine by name only if it was started by name, which is why both
        // OnEnter and OnLeave use the method's name.
        StartCoroutine(this.GetType().GetMethod("delayedSwitchCamera").Name);

        PreviewLivery(selectedPos);
        // Overrides the slot that PreviewLivery took from the shown livery with the car's own
        // colour index.
        equippedColorSlot = currentCar.CurrentLivery.selectedColorIndex;        
        ChangeRightPanel();

        MCarLivery livery;
        foreach (GameObject button in liveryButtons) {
            livery = button.GetComponent<LiveryButton>().livery;
            // Refreshes the lock and coin icons, since the user's league or owned liveries may
            // have changed since the buttons were built.
            if (livery.leagueLimit != -1) {
                button.transform.FindChild("Locked").gameObject.SetActive(livery.leagueLimit < MUser.getInstance().League);
                button.transform.FindChild("Coin").gameObject.SetActive(livery.leagueLimit >= MUser.getInstance().League && !livery.owned);
            }
        }
    }

    /// <summary>
    /// After two seconds, switches the garage camera out of full car view.
    /// </summary>
    public IEnumerator delayedSwitchCamera() {
        yield return new WaitForSeconds(2f);
        camMan.switchFullCarView(false);
    }

    public void OnLeave() {
        //Return the camera to normal view;
        if (camMan.isFullViewEnabled())
            camMan.switchFullCarView(false);

        // Reverting here drops any colour tried but not equipped during the visit.
        EquipLivery(true);
        StopCoroutine(this.GetType().GetMethod("delayedSwitchCamera").Name);
    }

    /// <summary>
    /// Handler for a button press; it ignores which button was pressed and equips the shown livery.
    /// </summary>
    private void EquipLivery(GameObject button) {
        EquipLivery(false);
    }

    private void BuyLivery() {
        // Exec action:
        if (MUser.getInstance().Credits >= currentShowingLivery.price) {
            int lIdToBuy = currentShowingLivery.id;

            ServerRequest.getInstance().buyLivery(lIdToBuy, new NetworkCallback<MUser>((obj, response, json) => {
                if (response.isResultOp()) {

                    // The server's user data replaces the local copy, which updates credits and
                    // owned liveries.
                    MUser.getInstance().copyFrom(response.getData(), true);

                    buyButton.gameObject.SetActive(false);
                    
                    equipButton.isEnabled = false;
                    equipButton.gameObject.SetActive(true);
                    

                    // Button 2 in list order is the centred one, whose coin icon is hidden after
                    // buying.
                    liveryButtons[2].transform.FindChild("Coin").gameObject.SetActive(false);

                    int selectedPos = Utils.WrapIdAround(currentFirstId, 2, liveries.Length);

                    //Guardar en el array temporal mientras que no confirmen el cambio
                    liveries[selectedPos].owned = true;

                    AmazonInsights.registerCustomEvent("boughtLivery", new KeyValuePair<string, string>("livery", liveries[selectedPos].name));

                    ChangeRightPanel();
                }
                else {
                    // On failure, as with too few credits, the screen closes and reopens through
                    // OnUnregisterBuyModalHandler when the modal is dismissed.
                    ModalManager.showBuyModal(true);
                    ModalManager.getInstance().OnUnregisterModal += OnUnregisterBuyModalHandler;
                    this.OnLeave();
                    this.gameObject.SetActive(false);
                }

            }));
        }
        else {
            ModalManager.showBuyModal(true);
            ModalManager.getInstance().OnUnregisterModal += OnUnregisterBuyModalHandler;            
            this.OnLeave();
            this.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Removes itself first, so each buy modal reopens the screen only once.
    /// </summary>
    private void OnUnregisterBuyModalHandler(string id) {
        ModalManager.getInstance().OnUnregisterModal -= OnUnregisterBuyModalHandler;
        // Shown first: OnEnter starts the camera's coroutine, which an inactive object cannot run.
        this.gameObject.SetActive(true);
        this.OnEnter();
    }

    private void EquipColor(GameObject pressedButton) {
        // Swatch buttons are named by their colour slot number.
        int id = int.Parse(pressedButton.name);
        this.ChangeColor(id);
    }


	public static MCarLivery getLiveryById(int id ) {
	    if (MQRCar.liveries != null){
			for( int i = 0; i<MQRCar.liveries.Length; i++){
				if(id == MQRCar.liveries[i].id){
					return MQRCar.liveries[i];
				}
			}
		} 
		// A missing id, or a null MQRCar.liveries, yields a new default livery rather than null.
		return new MCarLivery();
	}
}
