/*
 * Bridges in-app billing between the game and a Java class through Unity's AndroidJavaClass, and
 * turns completed purchases into server-side product grants. StartInAppBilling must run before any
 * purchase call, so PurchaseItem calls it itself. The static started flag turns repeated starts or
 * stops into no-ops. UpdatePurchase takes a purchase record and acts only on the state string
 * "PURCHASED". It then looks up the matching product in the loaded product list and sends an
 * add-product message for the current campaign.
 */
using UnityEngine;
using Player;
using System;
using ConcreteInterfaceBuilder;
using Common.Generic;
using Common.Geom;
using Common.Protocol;
using Message.User;
using Message.Product;
using Message.Ressource;
using Common.ODX;
using Loader;
using Common.Interface;


public class AndroidPurchases : System.Runtime.Serialization.ISerializable
{	
	private static AndroidPurchases instance;
    private static bool started = false;


    /// <summary>
    /// Each construction resets the shared started flag, so building an instance after billing has
    /// started makes the next StartInAppBilling call reach the Java side again.
    /// </summary>
    public AndroidPurchases()
	{
		started = false;
	}
	
	/// <summary>
	/// Passed to the Java side's StartInAppBilling as its only argument.
	/// </summary>
	private static string m_PublicKey = "YOUR_PUBLIC_KEY";

    //m_PublicKey must be filled from your Google Play developer console under "Services & APIs"
	
	public static AndroidPurchases Instance {
		get
		{ 
			if (instance == null)             
			{                 
				instance = new AndroidPurchases();             
			}
				
			return instance;         
		}     
	}
	
	public static void UpdatePurchase(PurchaseInfo purchaseInfo)
	{
        if (purchaseInfo == null)
			return;

		TLoaderSingleton.GetSingleton().Logger.Log(-1, delegate { return "OrderID:" + purchaseInfo.orderId + " productId:" + purchaseInfo.productId + " purchaseState:" + purchaseInfo.purchaseState; });

		if (purchaseInfo.purchaseState == "PURCHASED")
		{
			foreach (TMsgStructProduct msgStructProduct in TLoaderSingleton.GetSingleton().RessourceLoader.ProductList)
			{
				// A product matches only if it is flagged for Android, belongs to the user's
				// current campaign and has an item key equal to the store productId. The break
				// sends at most one add-product message per purchase, even if several products
				// match.
				if (msgStructProduct.IsInAndroid &&
					msgStructProduct.IdCampaign == TStorageSingleton.GetSingleton().IdCampaign &&
					msgStructProduct.KongregateItemKey == purchaseInfo.productId)
				{
					TMessageAddProduct addServerSideProduct = new TMessageAddProduct();
					addServerSideProduct.IdCampaign = TStorageSingleton.GetSingleton().IdCampaign;
					addServerSideProduct.IdProduct = msgStructProduct.ProductId;
					TStorageSingleton.GetSingleton().SendDataAsync(purchaseInfo, addServerSideProduct);
					break;
				}
			}
		}
	}
	
	public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
	{
	}
	
	public static void StartInAppBilling() {
		// The flag is set before the Java call, so a second call returns at once without touching
		// the Java side.
		if (! started) {
			started = true;
			TLoaderSingleton.GetSingleton().Logger.Log(-1, delegate { return "StartInAppBilling"; });
			AndroidJavaClass jc = new AndroidJavaClass("com.platoevolved.inappbilling.UnityAndroidInterface");
			jc.CallStatic("StartInAppBilling", m_PublicKey);
		}
	}
	
	public static void StopInAppBilling() {
		if (started) {
			started = false;
            TLoaderSingleton.GetSingleton().Logger.Log(-1, delegate { return "StopInAppBilling"; });
            // Unlike start, the stop call is wrapped so that an exception from the Java side is
            // logged instead of propagating; by then started is already false.
            try
            {
                AndroidJavaClass jc = new AndroidJavaClass("com.platoevolved.inappbilling.UnityAndroidInterface");
                jc.CallStatic("StopInAppBilling");
            }
            catch (Exception e)
            {
                TLoaderSingleton.GetSingleton().Logger.LogException(e, delegate { return "StopInAppBilling()"; });
            }
		}
	}
	
	public static void PurchaseItem(string productID) {
		// Starts billing first, which is a no-op if it is already running, so a purchase can be
		// requested without a separate start call.
		StartInAppBilling();
        TLoaderSingleton.GetSingleton().Logger.Log(-1, delegate { return "ANDROID - PurchaseItem " + productID; });
		AndroidJavaClass jc = new AndroidJavaClass("com.platoevolved.inappbilling.UnityAndroidInterface");
		jc.CallStatic("PurchaseItem", productID);
	}
}
