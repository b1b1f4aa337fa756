/*
 * Keeps the money and credits labels in step with the user model. Start shows the current values,
 * then Update compares them each frame with the last seen ones and, on a change, attaches an
 * AnimateMoney counting from the old value to the new, or retargets one already running on that
 * label. Updating lastMoney and lastCredits afterwards means each change is handled once.
 */
using UnityEngine;
using common.model;


public class TDCWrapper : FinderBaseClass {

	public const int animationLengthTime = 10;
	private string moneyLabel = "CoinsWrapper/Label";
	private string creditsLabel = "CreditsWrapper/Label";
	
	private MUser currentUser;
	
	private int lastMoney;
	private int lastCredits;
	private int oldLastCredits;
	private float lastTimeCheck;
	private int step;
	private bool animStarted = false;
	private bool animStartedPrev = false;
	// Use this for initialization
	void Start () {
		currentUser = MUser.getInstance ();

		getLabel (moneyLabel).text = Utils.formatCurrency ((double)currentUser.Money,0);
		getLabel (creditsLabel).text = Utils.formatCurrency ((double)currentUser.Credits,0);

		lastMoney = currentUser.Money;
		lastCredits = currentUser.Credits;


	}

	void Update () {

			if (lastMoney != currentUser.Money) {

				if(getGO(moneyLabel).GetComponent<AnimateMoney>() == null){
					getGO(moneyLabel).AddComponent<AnimateMoney>().init(lastMoney,currentUser.Money);
				}else{
					getGO(moneyLabel).GetComponent<AnimateMoney>().setVal(currentUser.Money);
				}
				lastMoney = currentUser.Money;
			}
			if (lastCredits != currentUser.Credits) {
				
				if(getGO(creditsLabel).GetComponent<AnimateMoney>() == null){
					getGO(creditsLabel).AddComponent<AnimateMoney>().init(lastCredits,currentUser.Credits);
				}else{
					getGO(creditsLabel).GetComponent<AnimateMoney>().setVal(currentUser.Credits);
				}
				lastCredits = currentUser.Credits;
			}
	}
}
