/*
 * Turns in-app purchase requests into credit grants. requestPurchase maps a short item id to a
 * store index. In release builds it passes that index to the native purchase call, and otherwise
 * it grants the item at once. buyItem strips the bundle-identifier prefix from a full product id
 * and grants the item. addItem adds a fixed credit amount for each ticket and nothing for the ads
 * remover.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ItemShop : MonoBehaviour
{
	public const string ITEM_ID_ADSREMOVER = "removeads";
	public const string ITEM_ID_TICKET1 = "ticket1";
	public const string ITEM_ID_TICKET2 = "ticket2";
	public const string ITEM_ID_TICKET3 = "ticket3";
	public const string ITEM_ID_TICKET4 = "ticket4";
	
	public const int ITEM_INDEX_ADSREMOVER = 0;
	public const int ITEM_INDEX_TICKET1 = 1;
	public const int ITEM_INDEX_TICKET2 = 2;
	public const int ITEM_INDEX_TICKET3 = 3;
	public const int ITEM_INDEX_TICKET4 = 4;

	static Dictionary<string, int> indexMap;
	static Dictionary<string, int> indexMap2;

	/// <summary>
	/// An id that matches no case does nothing in either build mode.
	/// </summary>
	public static void requestPurchase(string shortId)
	{
		switch (shortId) 
		{
			case ITEM_ID_ADSREMOVER:
				if(Property.release)
				{
					Native.RequestPurchase(ITEM_INDEX_ADSREMOVER);
				}
				else
				{
					addItem (ITEM_ID_ADSREMOVER);
				}
				break;
			case ITEM_ID_TICKET1:
				if(Property.release)
				{
					Native.RequestPurchase(ITEM_INDEX_TICKET1);
				}
				else
				{
					addItem (ITEM_ID_TICKET1);
				}
				break;
			case ITEM_ID_TICKET2:
				if(Property.release)
				{
					Native.RequestPurchase(ITEM_INDEX_TICKET2);
				}
				else
				{
					addItem (ITEM_ID_TICKET2);
				}
				break;
			case ITEM_ID_TICKET3:
				if(Property.release)
				{
					Native.RequestPurchase(ITEM_INDEX_TICKET3);
				}
				else
				{
					addItem (ITEM_ID_TICKET3);
				}
				break;
			case ITEM_ID_TICKET4:
				if(Property.release)
				{
					Native.RequestPurchase(ITEM_INDEX_TICKET4);
				}
				else
				{
					addItem (ITEM_ID_TICKET4);
				}
				break;
		}
	}

	public void buyItem(string productId)
	{
		// For example, with bundle identifier B, "B.ticket2" becomes "ticket2". Replace removes
		// every occurrence, not just a leading one.
		string shortId = productId.Replace(Property.BundleIdentifier + ".", string.Empty);
		addItem (shortId);
	}

	private static void addItem (string shortId)
	{
		switch (shortId) 
		{
			// The ads remover grants no credit here, and unknown ids fall through the switch with
			// no effect.
			case ITEM_ID_ADSREMOVER:
				break;
			case ITEM_ID_TICKET1:
				PlayerController.GetInstance().AddShopPurchasedCredit(30);
				break;
			case ITEM_ID_TICKET2:
				PlayerController.GetInstance().AddShopPurchasedCredit(90);
				break;
			case ITEM_ID_TICKET3:
				PlayerController.GetInstance().AddShopPurchasedCredit(180);
				break;
			case ITEM_ID_TICKET4:
				PlayerController.GetInstance().AddShopPurchasedCredit(450);
				break;
		}
	}
}
