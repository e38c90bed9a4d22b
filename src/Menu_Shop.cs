/*
 * Purchase screen that maps each button to an ItemShop product id and sends the request.
 * IsGameModeShop decides where closing leads. When false, opening turns on the native shop menu
 * button, and escaping turns it off and returns to Menu_Common. When true, escaping only closes
 * the shop. The flag is cleared on every escape, so game mode must be set again before each Open.
 */
using UnityEngine;

public class Menu_Shop : EX2D_GUIController {

	private bool isGameModeShop = false;
	public bool IsGameModeShop {
		get {
			return isGameModeShop;
		}
		set {
			this.isGameModeShop = value;
		}
	}

	public override void Open(string animationName) {
		if(!isGameModeShop) {
			Native.SetShopMenuButton(true);
		}
		base.Open(animationName);
	}
	
	public override void OnOpened() {
		base.OnOpened();
		if(GUIManager.GetMenu<Menu_Result>().gameObject.active) {
			// While Menu_Result is active, its input and escape are blocked as long as the shop is
			// open; OnClosed restores both.
			GUIManager.GetMenu<Menu_Result>().ControllerEnabled = false;
			GUIManager.GetMenu<Menu_Result>().IsOnEscape = false;
		}
		
	}
	protected override void PlayOpenAnimation(string animationName) {
		base.PlayOpenAnimation(animationName);
		EX2D_GUITransition.ExecAnimation(gameObject, animationName);
	}

	protected override void PlayCloseAnimation(string animationName) {
		base.PlayCloseAnimation(animationName);
		EX2D_GUITransition.ExecAnimation(gameObject, animationName);
	}

	public override void OnClosed() {
		base.OnClosed();
		if(GUIManager.GetMenu<Menu_Result>().gameObject.active) {
			GUIManager.GetMenu<Menu_Result>().ControllerEnabled = true;
			GUIManager.GetMenu<Menu_Result>().IsOnEscape = true;
		}
	}

	public override void OnButtonPressed(EX2D_Button iButton) {
		switch (iButton.name) {
			case "Close":
				OnEscape();
				break;
			case "Button_30":
				ItemShop.requestPurchase(ItemShop.ITEM_ID_TICKET1);
				break;
			case "Button_90":
				ItemShop.requestPurchase(ItemShop.ITEM_ID_TICKET2);
				break;
			case "Button_180":
				ItemShop.requestPurchase(ItemShop.ITEM_ID_TICKET3);
				break;
			case "Button_450":
				ItemShop.requestPurchase(ItemShop.ITEM_ID_TICKET4);
				break;
			case "Button_ads":
				ItemShop.requestPurchase(ItemShop.ITEM_ID_ADSREMOVER);
				break;
		}
	}

	public override void OnEscape() {
		base.OnEscape();
	
		Close("DownOut");
		if(!isGameModeShop) {
			Native.SetShopMenuButton(false);
			GUIManager.GetMenu<Menu_Common>().Open("DownIn");
		}
		isGameModeShop = false;
	}
}
