/*
 * Runs the post-race results screen: a finishing grid built from the race vehicles sorted by total
 * lap time, then a score panel that counts up Energia and Usura changes, animates two double
 * sliders and counts the minigame score up while lighting up to five stars. Start caches every UI
 * object by path, so initDriverGrid and initScoreGrid must run after it. Each of those starts a
 * coroutine that sequences iTween and TweenAlpha calls with fixed waits. Counting tweens report
 * through onupdate callbacks found by name, and the shared animationController field decides which
 * label a callback writes. Update lets a press skip to the final state through jumpAnimation, and
 * it drives the five-star animation and, after a successful server reply, the bonus HUD animation.
 */
using common;
using common.model;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ResultsPanelManager : FinderBaseClass {

    /// <summary>
    /// Cached once in Start from fixed scene paths under gridPanel, scorePanel and arrowsPanel.
    /// </summary>
    GameObject gridPanel;
    GameObject scorePanel;
    GameObject statsPanel;
    GameObject eneEnergia;
    GameObject eneMinigame;
    GameObject eneTot;
    GameObject energiaSlider;
    GameObject eneMalusBar;
    GameObject eneIcon;
    GameObject usuUsura;
    GameObject usuMinigame;
    GameObject usuTot;
    GameObject usuraSlider;
    GameObject usuMalusBar;
    GameObject usuIcon;
    GameObject minigamePanel;
    GameObject accuracyVal;
    GameObject scoreVal;
    GameObject resultPan;
    GameObject experience;
    GameObject dollars;
    /// <summary>
    /// Filled from objects star0 to star4. Each star's children are used by index: child 0 is
    /// switched off when lit, child 1 is switched on, and child 2 holds the effect and its
    /// ParticleSystem.
    /// </summary>
    GameObject[] stars = new GameObject[5];

    /// <summary>
    /// Selects what the updateFromToValue callbacks write. Values 1 to 3 are the three value rows
    /// and 4 is the malus bar. Any other value, such as the 0 set on a skip, makes them write
    /// nothing. Energia and Usura tweens run in parallel with the same value.
    /// </summary>
    int animationController;
    /// <summary>
    /// Whole-percent changes from calculateValues. Tot is the net change over the race, Minigame is
    /// the minigame part, and the Energia and Usura fields hold the remainder, which is never
    /// positive.
    /// </summary>
    int eneIntEnergia;
    int eneIntMinigame;
    int eneIntTot;
    int usuIntUsura;
    int usuIntMinigame;
    int usuIntTot;

    /// <summary>
    /// Set in Start from MTalentScout getDriver and read through getEnergy and getEnergyPerc.
    /// </summary>
    MDriver d;
    /// <summary>
    /// Set in Start from ChiefMechanic getCurrentCar and read through getCondition and
    /// getConditionPerc.
    /// </summary>
    MQRCar c;
    int creditsValue;
    /// <summary>
    /// Set in initScoreGrid when the score is within helpfactor of the maximum. It decides whether
    /// the bonus request is sent, whether particles play and whether the star animation starts.
    /// </summary>
    bool fiveStarsBonus;
    /// <summary>
    /// Once true, Update no longer lets a press skip the result animation.
    /// </summary>
    bool alreadyJumped;
    /// <summary>
    /// Sum of 100 * j for j from 1 to numOfButtons: 5 buttons give 100+200+300+400+500 = 1500.
    /// initScoreGrid adds to this field rather than assigning it.
    /// </summary>
    int maxPossibleScore;

    /// <summary>
    /// Starts at 1 because the stats and minigame panels are the view shown after the result
    /// animation. 0 means the grid is shown.
    /// </summary>
    int panelSelected = 1;
    bool isClicked;
    float finalLeftDragPanelPos;
    float finalRightDragPanelPos;
    float startDragMousePos;
    GameObject leftArrow;
    GameObject rightArrow;
    GameObject arrowsPanel;
    /// <summary>
    /// Length in seconds of the score count-up, recomputed in animateScoreAndStars.
    /// </summary>
    float time = 3f;

    bool gridAnimationIsFinish;
    /// <summary>
    /// Set in Awake and returned by getInstance.
    /// </summary>
    static ResultsPanelManager instance;

    /// <summary>
    /// While true, Update calls fiveStarBonusAnimation every frame.
    /// </summary>
    bool fiveStarsAnimationEvent;
    /// <summary>
    /// Raised by the server callback in sendToServer and cleared once Update has started the bonus
    /// HUD animation.
    /// </summary>
    bool bonusAnimationController;

    /// <summary>
    /// Per-star lit flags, reset in initScoreGrid, so each star is switched on once per count-up
    /// even though updateFromValue runs every frame.
    /// </summary>
    bool[] isEnter = new bool[5];
    /// <summary>
    /// Score thresholds for stars 1 to 5, fifths of maxPossibleScore computed with integer
    /// division.
    /// </summary>
    int star1, star2, star3, star4, star5;
    /// <summary>
    /// A tenth of maxPossibleScore, added to the score both for the star thresholds and for the
    /// five-star check.
    /// </summary>
    int helpfactor;
    int userScore;
    /// <summary>
    /// MUser returned by the bonus request and passed to animateBonusMinigame.
    /// </summary>
    MUser userResp;

    public static ResultsPanelManager getInstance()
    {
        return instance;
    }

    private void Awake()
    {
        // Assigned in Awake, before any Start runs, so other scripts can reach this manager from
        // their own Start.
        instance = this;
    }

    // Use this for initialization
    void Start () {
        //reference variable initialization
	    d = MTalentScout.getInstance ().getDriver ();
	    c = ChiefMechanic.getInstance ().getCurrentCar ();

        // Every later method uses these handles, so initDriverGrid, initScoreGrid and the
        // animations must only run after Start.
        gridPanel = getGO("gridPanel");
        scorePanel = getGO("scorePanel");
        
        arrowsPanel = getGO("arrowsPanel");
        leftArrow = getGO("arrowsPanel/leftArrow");
        rightArrow = getGO("arrowsPanel/rightArrow");

        statsPanel = getGO("scorePanel/Stats");
        eneEnergia = getGO("scorePanel/Stats/EnergiaPan/Energia/EnergiaValue");
        eneMinigame = getGO("scorePanel/Stats/EnergiaPan/Minigame/MinigameValue");
        eneTot = getGO("scorePanel/Stats/EnergiaPan/Tot/TotValue");
        energiaSlider = getGO("scorePanel/Stats/EnergiaPan/EnergiaSlider");
        eneMalusBar = getGO("scorePanel/Stats/EnergiaPan/EnergiaSlider/LevelProgBar");
        eneIcon = getGO("scorePanel/Stats/EnergiaPan/iconEnergia");

        usuUsura = getGO("scorePanel/Stats/UsuraPan/Usura/UsuraValue");
        usuMinigame = getGO("scorePanel/Stats/UsuraPan/Minigame/MinigameValue");
        usuTot = getGO("scorePanel/Stats/UsuraPan/Tot/TotValue");
        usuraSlider = getGO("scorePanel/Stats/UsuraPan/UsuraSlider");
        usuMalusBar = getGO("scorePanel/Stats/UsuraPan/UsuraSlider/LevelProgBar");
        usuIcon = getGO("scorePanel/Stats/UsuraPan/iconUsura");

        minigamePanel = getGO("scorePanel/Minigame");
        scoreVal = getGO("scorePanel/Minigame/ScorePan/ScoreVal");
        for (int i = 0; i <= 4; i++)
        {
            stars[i] = getGO("scorePanel/Minigame/ScorePan/Stars/star" + i);
        }
        accuracyVal = getGO("scorePanel/Minigame/AccuracyPan/AccuracyVal");
        dollars = getGO("scorePanel/Minigame/ResultsPan/TDollars/dollar");
        experience = getGO("scorePanel/Minigame/ResultsPan/Experience/exp");
        resultPan = getGO("scorePanel/Minigame/ResultsPan");
    }

    IEnumerator postStartAnimation()
    {
        // Slides the grid to local x -75 over one second while fading it to full alpha.
        iTween.MoveTo(gridPanel, iTween.Hash("x", -75f, "time", 1f, "isLocal", true));
        TweenAlpha.Begin(gridPanel, 1f, 1f);
        yield return new WaitForSeconds(0.5f);
    }

    IEnumerator postResultAnimation()
    {
        // Keeps the grid on screen for two seconds before it slides out to local x -450 and fades.
        yield return new WaitForSeconds(2f);

        iTween.MoveTo(gridPanel, iTween.Hash("x", -450f, "time", 1f, "isLocal", true));
        TweenAlpha.Begin(gridPanel, 0.5f, 0f);
        yield return new WaitForSeconds(1f);
        // The score panel slides into the spot the grid used.
        iTween.MoveTo(scorePanel, iTween.Hash("x", -75f, "time", 1f, "isLocal", true));
        TweenAlpha.Begin(statsPanel, 1f, 1f);
        yield return new WaitForSeconds(1f);
        // The icons pulse to double size and back before the numbers appear.
        iTween.ScaleTo(eneIcon, iTween.Hash("scale", new Vector3(2f, 2f, 1f), "time", 0.5f));
        iTween.ScaleTo(usuIcon, iTween.Hash("scale", new Vector3(2f, 2f, 1f), "time", 0.5f));
        yield return new WaitForSeconds(0.5f);
        iTween.ScaleTo(eneIcon, iTween.Hash("scale", new Vector3(1f, 1f, 1f), "time", 0.5f));
        iTween.ScaleTo(usuIcon, iTween.Hash("scale", new Vector3(1f, 1f, 1f), "time", 0.5f));
        yield return new WaitForSeconds(1f);
        // Each pair below starts an Energia tween and a Usura tween under the same
        // animationController value. The one-second waits outlast the 0.5-second tweens, so each
        // tween ends before the next step changes animationController.
        calculateEnergiaAndAnimate();
        calculateUsuraAndAnimate();
        yield return new WaitForSeconds(1f);
        animateMinigameEnergia();
        animateMinigameUsura();
        yield return new WaitForSeconds(1f);
        animateTotEnergia();
        animateTotUsura();
        yield return new WaitForSeconds(1f);
        // animationController is 4 here, so both tweens drive the malus bars' secondValue.
        animateEneDriverSlider();     
        animateUsuDriverSlider();   
        yield return new WaitForSeconds(0.5f);
        iTween.MoveTo(minigamePanel, iTween.Hash("x", 0, "time", 0.5f, "isLocal", true));
        TweenAlpha.Begin(minigamePanel, 0.5f, 1f);
        yield return new WaitForSeconds(0.5f);
        TweenAlpha.Begin(accuracyVal, 0.5f, 1f);
        // Starts the score count-up, which lights the stars and calls enableFiveStarsAnimation
        // when it completes.
        animateScoreAndStars();
        yield return new WaitForSeconds(2f);
        // From here a press no longer triggers jumpAnimation, so the remaining steps, including
        // the duel modal, run only from this coroutine.
        alreadyJumped = true;
        TweenAlpha.Begin(arrowsPanel, 1f, 1f);

        yield return new WaitForSeconds(1f);

        // Puts the faded-out grid back in place so changePanel can fade it in without moving it.
        gridPanel.transform.localPosition = new Vector3(-75f, -15f, 1f);
        arrowsPanel.collider.enabled = true;

        if (fiveStarsBonus)
        {
            yield return new WaitForSeconds(1.5f);
        }
        else
        {
            yield return new WaitForSeconds(0.5f);
        }

        // The duel-won modal opens only for TYPE_AGONISTIC races when the vehicle from
        // getVehicleById(-1) has targetRacePosition 1. calculateAll runs the same check for the
        // skip path.
        if ( MUser.getInstance().CurrentRaceType == RaceType.TYPE_AGONISTIC && AlreRoRaceManager.getInstance().getVehicleById(-1).GetComponent<AlreRoVehicle>().targetRacePosition == 1 )
        {
            ModalManager.showNotificationModal(NotificationModal.notificationType.duelWon, new Dictionary<string, object>());
        }
    }

    private void calculateValues()
    {
        eneIntMinigame = Mathf.RoundToInt(AlreRoRaceManager.getInstance().minigameEnergia);
        // Tot is the net change of getEnergy against the pre-race value tmpPilotaEnergia, rounded
        // to whole percent.
        eneIntTot = Mathf.RoundToInt(Mathf.RoundToInt(d.getEnergy() - AlreRoRaceManager.getInstance().tmpPilotaEnergia));
        // Energia is built from magnitudes, so it is never positive. With Tot -10 and Minigame +3
        // it is -(10 + 3) = -13, and with Minigame -4 it is -(10 - 4) = -6. Then -13 + 3 and -6 -
        // 4 both give the -10 total. The two later branches together cover every Minigame value,
        // so the field is always assigned.
        if (eneIntTot == 0){
            eneIntEnergia = -Mathf.Abs(eneIntMinigame);
        }else if (eneIntMinigame >= 0){
            eneIntEnergia = -Mathf.Abs(Mathf.Abs(eneIntTot) + Mathf.Abs(eneIntMinigame));
        }else if (eneIntMinigame < 0){
            eneIntEnergia = -Mathf.Abs(Mathf.Abs(eneIntTot) - Mathf.Abs(eneIntMinigame));
        }

        // The Usura values follow the same rules, using getCondition and tmpCarUsura.
        usuIntMinigame = Mathf.RoundToInt(AlreRoRaceManager.getInstance().minigameUsura);
        usuIntTot = Mathf.RoundToInt(Mathf.RoundToInt(c.getCondition() - AlreRoRaceManager.getInstance().tmpCarUsura));
        if (usuIntTot == 0)
        {
            usuIntUsura = -Mathf.Abs(usuIntMinigame);
        }
        else if (usuIntMinigame >= 0)
        {
            usuIntUsura = -Mathf.Abs(Mathf.Abs(usuIntTot) + Mathf.Abs(usuIntMinigame));
        }
        else if (usuIntMinigame < 0)
        {
            usuIntUsura = -Mathf.Abs(Mathf.Abs(usuIntTot) - Mathf.Abs(usuIntMinigame));
        }

        if(Client.debug)
        {
            Debug.Log("eneIntEnergia " + eneIntEnergia);
            Debug.Log("eneIntMinigame " + eneIntMinigame);
            Debug.Log("AlreRoRaceManager.getInstance().tmpPilotaEnergia " + AlreRoRaceManager.getInstance().tmpPilotaEnergia);
            Debug.Log("d.getEnergy() " + d.getEnergy());
            Debug.Log("eneIntTot " + eneIntTot);
            Debug.Log("usuIntUsura " + usuIntUsura);
            Debug.Log("usuIntMinigame " + usuIntMinigame);
            Debug.Log("AlreRoRaceManager.getInstance().tmpCarUsura " + AlreRoRaceManager.getInstance().tmpCarUsura);
            Debug.Log("c.getCondition() " + c.getCondition());
            Debug.Log("usuIntTot " + usuIntTot);
        }
    }

    // Update is called once per frame
    void Update () {
        // A press before the end of the result animation skips it. The coroutines stop, and
        // animationController 0 makes any running updateFromToValue tweens write nothing while
        // jumpAnimation lays out the final state.
        if (!alreadyJumped && ResultsActionListener.mIsPressing)
        {
            alreadyJumped = true;
            StopAllCoroutines();
            animationController = 0;

            StartCoroutine(jumpAnimation(0.5f));
        }

        if (fiveStarsAnimationEvent)
        {
            fiveStarBonusAnimation();
        }

        // The bonus HUD animation waits for both the server reply and the start of the five-star
        // animation, whichever comes last. It runs once because the flag is then cleared.
        if (bonusAnimationController && fiveStarsAnimationEvent)
        {
            RaceResultHUDWrapper.getInstance().animateBonusMinigame(userResp);
            bonusAnimationController = false;
        }
	}

    /// <summary>
    /// Hides every panel, writes the final values with calculateAll, snaps panels to their end
    /// positions and fades them back in. pause is the wait between these stages.
    /// </summary>
    IEnumerator jumpAnimation(float pause)
    {
        yield return new WaitForSeconds(pause);
        gridPanel.GetComponent<UIPanel>().alpha = 0f;
        arrowsPanel.GetComponent<UIPanel>().alpha = 0f;
        statsPanel.GetComponent<UIPanel>().alpha = 0f;
        minigamePanel.GetComponent<UIPanel>().alpha = 0f;
        resultPan.GetComponent<UIPanel>().alpha = 0f;

        // Labels are zeroed first, and calculateAll writes the final values right after.
        eneEnergia.GetComponent<UILabel>().text = 0 + "%";
        eneMinigame.GetComponent<UILabel>().text = 0 + "%";
        eneTot.GetComponent<UILabel>().text = 0 + "%";

        usuUsura.GetComponent<UILabel>().text = 0 + "%";
        usuMinigame.GetComponent<UILabel>().text = 0 + "%";
        usuTot.GetComponent<UILabel>().text = 0 + "%";

        calculateAll();
        yield return new WaitForSeconds(pause);
        // These are the positions the slide tweens in postStartAnimation and postResultAnimation
        // end at.
        gridPanel.transform.localPosition = new Vector3(-75f, -15f, 0f);
        scorePanel.transform.localPosition = new Vector3(-75f, 0f, 0f);
        minigamePanel.transform.localPosition = new Vector3(0f, 30f, 0f);
        
        TweenAlpha.Begin(arrowsPanel, 0.5f, 1f);
        TweenAlpha.Begin(statsPanel, 0.5f, 1f);
        TweenAlpha.Begin(minigamePanel, 0.5f, 1f);
        // With five stars, the looping star animation and the result panel appear one second after
        // the fade-ins start.
        if (fiveStarsBonus)
        {
            yield return new WaitForSeconds(1f);
            fiveStarsAnimationEvent = true;
            resultPan.GetComponent<UIPanel>().alpha = 1f;
        }
        yield return new WaitForSeconds(pause);
        arrowsPanel.collider.enabled = true;
    }

    public void animateScoreAndStars()
    {
        // With a zero score no count-up runs, so enableFiveStarsAnimation is not called from here.
        if (userScore > 0)
        {
            // The duration grows with the score through integer division. 250000 gives 2 + 2
            // (quotient 25 over 1) + 1 (quotient 2 over 1) = 5 seconds, while 15000 stays at 2
            // because its quotient is exactly 1.
            time = 2f;
            if (userScore / 10000 > 1)
            {
                time += 2f;
            }
            if (userScore / 100000 > 1)
            {
                time ++;
            }
            if (userScore / 1000000 > 1)
            {
                time ++;
            }

            // iTween calls updateFromValue and enableFiveStarsAnimation by name on this
            // GameObject, so renaming either breaks the count-up or its finish.
            iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", userScore, "time", time, "onupdate", "updateFromValue", "easeType", iTween.EaseType.easeOutCirc, "onComplete", "enableFiveStarsAnimation"));
        }

        accuracyVal.GetComponent<UILabel>().text = string.Empty + AlreRoRaceManager.getInstance().accuracyValue + "%";
        accuracyVal.GetComponent<UILabel>().color = AlreRoRaceManager.getInstance().accuracyColor;
    }

    public void enableFiveStarsAnimation()
    {
        // Runs when the score count-up ends. Only with fiveStarsBonus does it play each star's
        // child 2 particles, fade in the result panel and start the looping animation.
        if (fiveStarsBonus)
        {
            stars[0].transform.GetChild(2).gameObject.GetComponent<ParticleSystem>().Play();
            stars[1].transform.GetChild(2).gameObject.GetComponent<ParticleSystem>().Play();
            stars[2].transform.GetChild(2).gameObject.GetComponent<ParticleSystem>().Play();
            stars[3].transform.GetChild(2).gameObject.GetComponent<ParticleSystem>().Play();
            stars[4].transform.GetChild(2).gameObject.GetComponent<ParticleSystem>().Play();

            TweenAlpha.Begin(resultPan, 1f, 1f);
            fiveStarsAnimationEvent = true;
        }
    }

    /// <summary>
    /// Called on every count-up frame. The highest star reached is lit, then any lower one a jump
    /// skipped, and isEnter keeps a star from being lit twice. helpfactor lowers every threshold,
    /// so a star lights a tenth of the maximum early.
    /// </summary>
    public void updateFromValue(float newValue)
    {
        // Example with max 1500, thresholds 300 to 1500 and helpfactor 150: a value of 1000 plus
        // 150 passes 900 but not 1200, so star index 2 lights, and the loop below then lights 1
        // and 0.
        scoreVal.GetComponent<UILabel>().text = string.Empty + Utils.formatCurrency(Mathf.Round(newValue));
        //controllo stelle
        if (newValue + helpfactor >= star1)
        {
            if (newValue + helpfactor >= star2)
            {
                if (newValue + helpfactor >= star3)
                {
                    if (newValue + helpfactor >= star4)
                    {
                        if (newValue + helpfactor >= star5)
                        {
                            if (!isEnter[4])
                            {
                                stars[4].transform.GetChild(0).gameObject.SetActive(false);
                                stars[4].transform.GetChild(1).gameObject.SetActive(true);
                                //effetto
                                stars[4].transform.GetChild(2).gameObject.SetActive(true);
                                isEnter[4] = true;
                            }
                        }
                        else
                        {
                            if (!isEnter[3])
                            {
                                stars[3].transform.GetChild(0).gameObject.SetActive(false);
                                stars[3].transform.GetChild(1).gameObject.SetActive(true);
                                //effetto
                                stars[3].transform.GetChild(2).gameObject.SetActive(true);
                                isEnter[3] = true;
                            }
                        }
                    }
                    else
                    {
                        if (!isEnter[2])
                        {
                            stars[2].transform.GetChild(0).gameObject.SetActive(false);
                            stars[2].transform.GetChild(1).gameObject.SetActive(true);
                            //effetto
                            stars[2].transform.GetChild(2).gameObject.SetActive(true);
                            isEnter[2] = true;
                        }
                    }
                }
                else
                {
                    if (!isEnter[1])
                    {
                        stars[1].transform.GetChild(0).gameObject.SetActive(false);
                        stars[1].transform.GetChild(1).gameObject.SetActive(true);
                        //effetto
                        stars[1].transform.GetChild(2).gameObject.SetActive(true);
                        isEnter[1] = true;
                    }
                }
            }
            else
            {
                if (!isEnter[0])
                {
                    stars[0].transform.GetChild(0).gameObject.SetActive(false);
                    stars[0].transform.GetChild(1).gameObject.SetActive(true);
                    //effetto
                    stars[0].transform.GetChild(2).gameObject.SetActive(true);
                    isEnter[0] = true;
                }
            }
        }
        // Runs downward from index 3 so one pass fills a whole gap. If only index 4 is lit, index
        // 3 lights, then index 2 sees 3 lit, and so on down to 0.
        for (int i = 3; i >= 0; i--)
        {
            if (isEnter[i + 1] && !isEnter[i])
            {
                stars[i].transform.GetChild(0).gameObject.SetActive(false);
                stars[i].transform.GetChild(1).gameObject.SetActive(true);
                stars[i].transform.GetChild(2).gameObject.SetActive(true);
                isEnter[i] = true;
            }
        }
    }

    /// <summary>
    /// Target of the Energia count-ups. The values are whole percentages, except case 4, which
    /// receives the slider fraction.
    /// </summary>
    public void updateFromToValueEnergia(float newValue)
    {
        switch (animationController)
        {
            case 1:
                eneEnergia.GetComponent<UILabel>().text = Utils.formatCurrency(Mathf.Round(newValue)) + "%";
                break;
            case 2:
                eneMinigame.GetComponent<UILabel>().text = Utils.formatCurrency(Mathf.Round(newValue)) + "%";
                break;
            case 3:
                eneTot.GetComponent<UILabel>().text = Utils.formatCurrency(Mathf.Round(newValue)) + "%";
                break;
            case 4:
                eneMalusBar.GetComponent<UIDoubleSlider>().secondValue = newValue;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Mirrors updateFromToValueEnergia for the Usura row and bar.
    /// </summary>
    public void updateFromToValueUsura(float newValue)
    {
        switch (animationController)
        {
            case 1:
                usuUsura.GetComponent<UILabel>().text = Utils.formatCurrency(Mathf.Round(newValue)) + "%";
                break;
            case 2:
                usuMinigame.GetComponent<UILabel>().text = Utils.formatCurrency(Mathf.Round(newValue)) + "%";
                break;
            case 3:
                usuTot.GetComponent<UILabel>().text = Utils.formatCurrency(Mathf.Round(newValue)) + "%";
                break;
            case 4:
                usuMalusBar.GetComponent<UIDoubleSlider>().secondValue = newValue;
                break;
            default:
                break;
        }
    }

    public void calculateEnergiaAndAnimate()
    {   
        // First Energia step: its label fades in while the value counts from 0 to eneIntEnergia
        // over half a second.
        TweenAlpha.Begin(eneEnergia, 0.5f, 1f);             
        animationController = 1;
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", eneIntEnergia, "time", 0.5f, "onupdate", "updateFromToValueEnergia"));
    }

    public void animateMinigameEnergia()
    {
        TweenAlpha.Begin(eneMinigame, 0.5f, 1f);
        animationController = 2;
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", eneIntMinigame, "time", 0.5f, "onupdate", "updateFromToValueEnergia"));
    }

    public void animateTotEnergia()
    {
        // A non-negative total turns green, and a negative one keeps the label's current colour.
        if(eneIntTot >= 0)
        {
            eneTot.GetComponent<UILabel>().color = Color.green;
        }
        TweenAlpha.Begin(eneTot, 0.5f, 1f);
        animationController = 3;
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", eneIntTot, "time", 0.5f, "onupdate", "updateFromToValueEnergia"));
    }
    public void calculateUsuraAndAnimate()
    {
        TweenAlpha.Begin(usuUsura, 0.5f, 1f);
        animationController = 1;
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", usuIntUsura, "time", 0.5f, "onupdate", "updateFromToValueUsura"));
    }

    public void animateMinigameUsura()
    {
        TweenAlpha.Begin(usuMinigame, 0.5f, 1f);
        animationController = 2;
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", usuIntMinigame, "time", 0.5f, "onupdate", "updateFromToValueUsura"));
    }

    public void animateTotUsura()
    {
        if (usuIntTot >= 0)
        {
            usuTot.GetComponent<UILabel>().color = Color.green;
        }
        TweenAlpha.Begin(usuTot, 0.5f, 1f);
        animationController = 3;
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", usuIntTot, "time", 0.5f, "onupdate", "updateFromToValueUsura"));
    }

    public void initDriverGrid ()
	{
	    bool isDuel = false;
	    // Rows are flagged as duel rows for TYPE_AGONISTIC races.
	    if ( MUser.getInstance().CurrentRaceType == RaceType.TYPE_AGONISTIC ) isDuel = true;

		GameObject[] vehicles = AlreRoRaceManager.getInstance().getVehicles();
		
		// Sorts ascending by TotalLapTimeSeconds, so the lowest total time fills row 1. Equal
		// times compare as 0, and Array.Sort leaves their order unspecified.
		Array.Sort( vehicles, delegate(GameObject cc1, GameObject cc2 ) {
			float t1 = cc1.GetComponent<AlreRoVehicle>().TotalLapTimeSeconds;
			float t2 = cc2.GetComponent<AlreRoVehicle>().TotalLapTimeSeconds;
			return t1 > t2 ? 1 : t1 < t2 ? -1 : 0;
		});
		
		// Only rows DriverRowResult1 to 5 exist. Vehicles past the fifth are not shown, and rows
		// without a vehicle are deactivated.
		for ( int i = 0; i < 5; i++ )
		{
			if ( i < vehicles.Length )
			{
				AlreRoVehicle cc = vehicles[i].GetComponent<AlreRoVehicle>();
				
				getGO("gridPanel/DriverRowResult" + (i+1)).GetComponent<DriverRowResult>().initData(
					cc.carName
					,Utils.formatTimeMillis(cc.TotalLapTimeSeconds)
					,cc.userName
					,cc.nation
					,cc.isCurrentUserCar()
                    , isDuel
					);
			}
			else
			{
				getGO("gridPanel/DriverRowResult" + (i+1)).SetActive(false);
			}
		}
		
        // The grid slides in once filled. initScoreGrid later starts the switch to the score
        // panel.
        StartCoroutine(postStartAnimation());
       
	}

    void OnEnable()
    {
        // Leaderboard submit results are only logged, and only when Client.debug is on. OnDestroy
        // removes these handlers.
        AGSLeaderboardsClient.SubmitScoreSucceededEvent += SubmitScoreSucceeded;
        AGSLeaderboardsClient.SubmitScoreFailedEvent += SubmitScoreFailed;
    }

    void OnDestroy()
    {
        AGSLeaderboardsClient.SubmitScoreSucceededEvent -= SubmitScoreSucceeded;
        AGSLeaderboardsClient.SubmitScoreFailedEvent -= SubmitScoreFailed;
    }

    void SubmitScoreSucceeded(string leaderboardId)
    {
        if (Client.debug)
        {
            Debug.Log("GAMECENTER SubmitScoreSucceeded " + leaderboardId);
        }
    }

    void SubmitScoreFailed(string leaderboardId, string error)
    {
        if (Client.debug)
        {
            Debug.Log("GAMECENTER SubmitScoreFailed " + leaderboardId + " " + error);
        }
    }

	public void initScoreGrid()
	{
        // Clears the star flags so a new count-up can light every star again.
        for (int i = 0; i <= 4; i++)
        {
            isEnter[i] = false;
        }
        userScore = AlreRoRaceManager.getInstance().getScore();
        for (int j = 1;j <=AlreRoRaceManager.getInstance().numOfButtons;j++)
        {
            // Gives the triangular sum 100 * n(n+1)/2 for n buttons.
            maxPossibleScore += (100 * j);
        }
       

        // With a maximum of 1500, integer division gives thresholds 300, 600, 900, 1200 and 1500.
        star1 = maxPossibleScore / 5;
        star2 = (maxPossibleScore / 5 )* 2;
        star3 = (maxPossibleScore / 5 ) * 3;
        star4 =  (maxPossibleScore / 5 ) * 4;
        star5 = (maxPossibleScore);

        helpfactor = maxPossibleScore / 10;

        // Five stars need at least 90 percent of the maximum: with 1500 and helpfactor 150, a
        // score of 1350 qualifies.
        if (userScore + helpfactor >= maxPossibleScore)
        {
            fiveStarsBonus = true;
        }

        if (Client.debug)
        {
            Debug.Log("MaxPossibleScore in this Race " + maxPossibleScore);
        }
      
        // These start hidden so postResultAnimation can fade them in.
        accuracyVal.GetComponent<UILabel>().alpha = 0f;
        creditsValue = 0;
        arrowsPanel.GetComponent<UIPanel>().alpha = 0f;
        minigamePanel.GetComponent<UIPanel>().alpha = 0f;
        

        eneEnergia.GetComponent<UILabel>().alpha = 0f;
        eneMinigame.GetComponent<UILabel>().alpha = 0f;
        eneTot.GetComponent<UILabel>().alpha = 0f;

        usuUsura.GetComponent<UILabel>().alpha = 0f;
        usuMinigame.GetComponent<UILabel>().alpha = 0f;
        usuTot.GetComponent<UILabel>().alpha = 0f;

        // calculateValues must run before setDriverSlider, which reads eneIntTot and usuIntTot.
        calculateValues();
        setDriverSlider();
        getGO("scorePanel/Minigame/ScorePan/ScoreVal").GetComponent<UILabel>().text = string.Empty + 0;
        
        // The bonus request goes out before the animation starts, so its reply can arrive at any
        // point. Update holds the HUD animation until the stars animate.
        if (fiveStarsBonus)
        {            
            sendToServer();
        }
        StartCoroutine(postResultAnimation());
	}

    public void animateEneDriverSlider()
    {
        // Divided by 100 to match the fraction from getEnergyPerc, which the labels multiply by
        // 100.
        float preRaceEnergy = AlreRoRaceManager.getInstance().tmpPilotaEnergia / 100;

        animationController = 4;
        // Moves the bar's secondValue from the pre-race fraction to the current one, while the
        // label jumps to the current floored percent.
        iTween.ValueTo(gameObject, iTween.Hash("from", preRaceEnergy, "to", d.getEnergyPerc(), "time", 0.5f, "onupdate", "updateFromToValueEnergia"));
        energiaSlider.GetComponentInChildren<UILabel>().text = Mathf.FloorToInt(d.getEnergyPerc() * 100) + "%";
    }

    public void animateUsuDriverSlider()
    {
        float preRaceCondition = AlreRoRaceManager.getInstance().tmpCarUsura / 100;

        animationController = 4;
        iTween.ValueTo(gameObject, iTween.Hash("from", preRaceCondition, "to", c.getConditionPerc(), "time", 0.5f, "onupdate", "updateFromToValueUsura"));
        usuraSlider.GetComponentInChildren<UILabel>().text = Mathf.FloorToInt(c.getConditionPerc() * 100) + "%";
    }

    public void setDriverSlider()
    {
        // The label shows the current percentage plus the magnitude of the total: 60 percent with
        // a total of -10 shows 70%. animateEneDriverSlider later replaces it.
        energiaSlider.GetComponentInChildren<UILabel>().text = Mathf.FloorToInt((d.getEnergyPerc() * 100) + Mathf.Abs(eneIntTot)) + "%";
        energiaSlider.GetComponentInChildren<UIDoubleSlider>().numberOfSteps = 100;
        // value holds the current fraction and secondValue the pre-race one.
        // animateEneDriverSlider tweens secondValue from there to the current fraction.
        eneMalusBar.GetComponent<UIDoubleSlider>().value = d.getEnergyPerc();
        eneMalusBar.GetComponent<UIDoubleSlider>().secondValue = AlreRoRaceManager.getInstance().tmpPilotaEnergia / 100;

        usuraSlider.GetComponentInChildren<UILabel>().text = Mathf.FloorToInt((c.getConditionPerc() * 100) + Mathf.Abs(usuIntTot)) + "%";
        usuraSlider.GetComponentInChildren<UIDoubleSlider>().numberOfSteps = 100;
        usuMalusBar.GetComponent<UIDoubleSlider>().value = c.getConditionPerc();
        usuMalusBar.GetComponent<UIDoubleSlider>().secondValue = AlreRoRaceManager.getInstance().tmpCarUsura / 100;
    }

    public void calculateAll()
    {
        // Writes the end state of every postResultAnimation step at once, for the skip path in
        // jumpAnimation.
        eneEnergia.GetComponent<UILabel>().alpha = 1f;
        eneMinigame.GetComponent<UILabel>().alpha = 1f;
        eneTot.GetComponent<UILabel>().alpha = 1f;
        eneIcon.GetComponent<UISprite>().alpha = 1f;
        eneIcon.transform.localScale = Vector3.one;

        usuUsura.GetComponent<UILabel>().alpha = 1f;
        usuMinigame.GetComponent<UILabel>().alpha = 1f;
        usuTot.GetComponent<UILabel>().alpha = 1f;
        usuIcon.GetComponent<UISprite>().alpha = 1f;
        usuIcon.transform.localScale = Vector3.one;

        eneEnergia.GetComponent<UILabel>().text = Utils.formatCurrency(Mathf.Round(eneIntEnergia)) + "%";
        eneMinigame.GetComponent<UILabel>().text = Utils.formatCurrency(Mathf.Round(eneIntMinigame)) + "%";
        if (eneIntTot >= 0)
        {
            eneTot.GetComponent<UILabel>().color = Color.green;
        }
        eneTot.GetComponent<UILabel>().text = Utils.formatCurrency(Mathf.Round(eneIntTot)) + "%";

        usuUsura.GetComponent<UILabel>().text = Utils.formatCurrency(Mathf.Round(usuIntUsura)) + "%";
        usuMinigame.GetComponent<UILabel>().text = Utils.formatCurrency(Mathf.Round(usuIntMinigame)) + "%";
        if (usuIntTot >= 0)
        {
            usuTot.GetComponent<UILabel>().color = Color.green;
        }
        usuTot.GetComponent<UILabel>().text = Utils.formatCurrency(Mathf.Round(usuIntTot)) + "%";

        energiaSlider.GetComponentInChildren<UILabel>().text = Mathf.FloorToInt(d.getEnergyPerc() * 100) + "%";
        
        energiaSlider.GetComponentInChildren<UIDoubleSlider>().numberOfSteps = 100;
        // Both values take the current fraction, which is where the slider tweens end.
        eneMalusBar.GetComponent<UIDoubleSlider>().value = d.getEnergyPerc();
        eneMalusBar.GetComponent<UIDoubleSlider>().secondValue = d.getEnergyPerc();

        usuraSlider.GetComponentInChildren<UILabel>().text = Mathf.FloorToInt(c.getConditionPerc() * 100) + "%";
        usuraSlider.GetComponentInChildren<UIDoubleSlider>().numberOfSteps = 100;
        usuMalusBar.GetComponent<UIDoubleSlider>().value = c.getConditionPerc();
        usuMalusBar.GetComponent<UIDoubleSlider>().secondValue = c.getConditionPerc();

        scoreVal.GetComponent<UILabel>().text = string.Empty + Utils.formatCurrency(Mathf.Round(userScore));
        // The count-up is replayed over one second to light the stars. It has no onComplete, so
        // jumpAnimation sets fiveStarsAnimationEvent itself.
        if (userScore > 0)
        {
            iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", userScore, "time", 1f, "onupdate", "updateFromValue", "easeType", iTween.EaseType.easeInOutQuad));
        }



        accuracyVal.GetComponent<UILabel>().text = AlreRoRaceManager.getInstance().accuracyValue + "%";
        accuracyVal.GetComponent<UILabel>().color = AlreRoRaceManager.getInstance().accuracyColor;

        if ( MUser.getInstance().CurrentRaceType == RaceType.TYPE_AGONISTIC && AlreRoRaceManager.getInstance().getVehicleById(-1).GetComponent<AlreRoVehicle>().targetRacePosition == 1 )
        {
            ModalManager.showNotificationModal(NotificationModal.notificationType.duelWon, new Dictionary<string, object>());
        }
    }

    public void fiveStarBonusAnimation()
    {
        for (int m = 0; m < 5; m++)
        {
            // Each frame every star turns 40 degrees per second about its local z axis. Its scale
            // swings between 0.7 and 1.3, phase-shifted by adding its index to the time.
            stars[m].transform.Rotate(0, 0, Time.deltaTime * -40, Space.Self);
            Vector3 scaleUpAndDown = Vector3.one * (Mathf.Sin((Time.time + m) * 5) * 0.3f + 1);
            stars[m].transform.localScale = scaleUpAndDown;
        }
    }

    public void sendToServer()
    {
        // Sends maxPossibleScore, userScore and helpfactor. Only a reply for which isResultOp is
        // true stores the MUser and raises bonusAnimationController, and any other reply changes
        // nothing.
        ServerRequest.getInstance().sendStarsBonusResults(
                maxPossibleScore,
                userScore,
                helpfactor,
                new NetworkCallback<MUser>(
                (data, response, json) =>
                {
                    if (response.isResultOp())
                    {
                        userResp = data;
                        bonusAnimationController = true;
                    }
                }));
    }

    public void setBonusLabel(int tdollarsDiff , int expDiff)
    {
        // Shows both amounts with a leading plus sign.
        experience.GetComponent<UILabel>().text = "+"+expDiff;
        dollars.GetComponent<UILabel>().text = "+"+tdollarsDiff;
        
    }

    public void changePanel()
    {
        // Toggles between the grid and the stats plus minigame panels by fading alpha only, so
        // positions stay where the animations left them.
        switch (panelSelected)
        {
            case 0:
                TweenAlpha.Begin(gridPanel, 0.5f, 0f);
                TweenAlpha.Begin(statsPanel, 0.5f, 1f);
                TweenAlpha.Begin(minigamePanel, 0.5f, 1f);
                panelSelected = 1;
                break;
            case 1:
                TweenAlpha.Begin(statsPanel, 0.5f, 0f);
                TweenAlpha.Begin(minigamePanel, 0.5f, 0f);
                TweenAlpha.Begin(gridPanel, 0.5f, 1f);
                panelSelected = 0;
                break;
            default:
                break;
        }
    }

    void onDestroy()
    {
        // Clears the static reference so getInstance returns null afterwards.
        instance = null;
    }
}
