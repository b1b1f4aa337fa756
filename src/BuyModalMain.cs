using UnityEngine;
using common.model;
using LitJson;

/// <summary>
/// The store: a credits tab and a T-dollars tab, each listing the packs of its currency that
/// Server.getBuyableItems loaded. A pack is paid through the platform's billing and, once paid, is
/// settled by MUser.processPurchases, which brings the new balances back from the server. The
/// object also carries a FinderBaseClass (child lookups) and the ModalWindow that
/// ModalManager.showBuyModal opens.
/// </summary>
public class BuyModalMain : MonoSingleton<BuyModalMain> {

	/// <summary>
	/// The id ModalManager.showBuyModal registers the store under.
	/// </summary>
	private const string MODAL_ID = "buyModal";

	private const string CREDITS_TAB = "TabButtons/CreditsButton";
	private const string MONEY_TAB = "TabButtons/MoneyButton";

	/// <summary>
	/// One row per pack: a FinderBaseClass with amountLabel, priceLabel, currencySprite and
	/// BuyButton.
	/// </summary>
	public GameObject itemPrefab;
	public UIScrollView panel;
	public UIGrid itemsList;

	private FinderBaseClass finder;
	private bool creditsTab;

	/// <summary>
	/// The pack waiting for the billing's answer; null when none. Only one purchase runs at a time,
	/// also across a store closed and opened again meanwhile.
	/// </summary>
	private static string pendingSku = null;

	/// <summary>
	/// Looked up on first use: showBuyModal calls initModal right after creating the store.
	/// </summary>
	private FinderBaseClass getFinder () {
		if (finder == null) {
			finder = GetComponent<FinderBaseClass> ();
		}
		return finder;
	}

	/// <summary>
	/// Called each time the store opens: the window takes the title and the store's id (so its
	/// close button unregisters it), and the tab of the wanted currency is selected, which lists
	/// its packs through setActiveTab.
	/// </summary>
	public void initModal (bool credits, string title) {
		ModalWindow window = GetComponent<ModalWindow> ();
		window.id = MODAL_ID;
		window.TitleText = title;
		window.init ();

		getTab (true).label.text = Translate.l ("market.tab.credits");
		getTab (false).label.text = Translate.l ("market.tab.money");
		showLoading (pendingSku != null);

		// The other tab is drawn as inactive first, since on a new store it has never been
		// deactivated by a click.
		getTab (!credits).setActiveButton (false);
		getTab (credits).forceClick ();
	}

	private BuyModalTabButton getTab (bool credits) {
		return getFinder ().getGO (credits ? CREDITS_TAB : MONEY_TAB).GetComponent<BuyModalTabButton> ();
	}

	/// <summary>
	/// Called by the tab buttons when one becomes active: lists the packs of that currency, in the
	/// order the server sent them. With no packs (store not loaded, or none of that currency) the
	/// empty label shows instead.
	/// </summary>
	public void setActiveTab (bool credits) {
		creditsTab = credits;
		Utils.DestroyAllChild (itemsList.transform);

		string type = credits ? "credits" : "money";
		int rows = 0;
		JsonData items = Server.getInstance ().BuyableItems;
		if (items != null) {
			for (int i = 0; i < items.Count; i++) {
				if ((string)items[i]["type"] == type) {
					addRow (rows, items[i]);
					rows++;
				}
			}
		}

		getFinder ().getGO ("emptyLabel").SetActive (rows == 0);
		getFinder ().getLabel ("emptyLabel").text = Translate.l ("market.empty");

		// Repositioned before and after the scroll reset, as the other list modals do.
		itemsList.Reposition ();
		panel.ResetPosition ();
		itemsList.Reposition ();
	}

	private void addRow (int index, JsonData item) {
		string sku = (string)item["sku"];
		GameObject row = NGUITools.AddChild (itemsList.gameObject, itemPrefab);
		// Names keep the server's order when the grid sorts by name.
		row.name = "ROW" + Utils.formatMillis (index);
		FinderBaseClass rowFinder = row.GetComponent<FinderBaseClass> ();
		rowFinder.getLabel ("amountLabel").text = Utils.formatCurrency ((double)(long)item["amount"], 0);
		rowFinder.getLabel ("priceLabel").text = (string)item["price"];
		rowFinder.getSprite ("currencySprite").spriteName = creditsTab ? "icon-credits" : "icon-turbodollar";
		rowFinder.getGO ("BuyButton").AddComponent<MiniModalButtonScript> ().click = delegate() {
			buy (sku);
		};
	}

	/// <summary>
	/// Asks the billing to pay the pack; the loading cover stays until it answers.
	/// </summary>
	private void buy (string sku) {
		if (pendingSku != null) {
			return;
		}
		pendingSku = sku;
		showLoading (true);
		GoogleIABManager.purchaseSucceededEvent += onPurchaseSucceeded;
		GoogleIABManager.purchaseFailedEvent += onPurchaseFailed;
		GoogleIAB.purchaseProduct (sku);
	}

	/// <summary>
	/// Static handlers: the billing may answer after this store was closed or destroyed.
	/// </summary>
	private static void onPurchaseSucceeded (GooglePurchase purchase) {
		endPurchase ();
		// The paid pack is still in the billing inventory: processPurchases consumes it and logs in
		// again, which brings the credited balance (the top bar counts up to it).
		MUser.getInstance ().processPurchases ();
		BuyModalMain store = MonoSingleton<BuyModalMain>.instance;
		if (store != null && store.gameObject.activeInHierarchy) {
			store.GetComponent<ModalWindow> ().close ();
		}
	}

	private static void onPurchaseFailed (string error) {
		Debug.LogWarning ("BuyModalMain: purchase failed: " + error);
		endPurchase ();
		BuyModalMain store = MonoSingleton<BuyModalMain>.instance;
		if (store != null && store.gameObject.activeInHierarchy) {
			ModalManager.showMiniModal ("genericAlert.title", "market.purchaseFailed", "genericAlert.button.Ok", MiniModal.MiniModalButtonType.simple, delegate() {
				ModalManager.getInstance ().closeLast ();
			}, false, 0);
		}
	}

	private static void endPurchase () {
		GoogleIABManager.purchaseSucceededEvent -= onPurchaseSucceeded;
		GoogleIABManager.purchaseFailedEvent -= onPurchaseFailed;
		pendingSku = null;
		BuyModalMain store = MonoSingleton<BuyModalMain>.instance;
		if (store != null) {
			store.showLoading (false);
		}
	}

	private void showLoading (bool loading) {
		getFinder ().getGO ("LoadingCont").SetActive (loading);
	}
}
