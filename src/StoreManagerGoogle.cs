/*
 * Connects the store to an Android billing plugin through a Java class. Init hands the plugin the
 * public key, the consumable ids and all ids; the plugin then reports back through the External
 * methods with JSON strings: billing support triggers an inventory request, the inventory
 * refreshes product details, and purchases pass a local duplicate check before entering the
 * StoreValidation queue. Update drives that queue, and HandleExternalValidation raises the final
 * success or failure. Off Android pluginClass stays null, every plugin call is skipped and
 * MakePurchase returns true.
 */
using UnityEngine;
using System.Collections.Generic;

public class StoreManagerGoogle : StoreManager
{
	bool isBillingSupported = false;

	List<GoogleStorePurchase> existingPurchases = new List<GoogleStorePurchase>();

	AndroidJavaClass pluginClass;
	readonly StoreValidation<GoogleStorePurchase> validation = new StoreValidation<GoogleStorePurchase>();

	public StoreManagerGoogle()
	{

	}

	public override void Init( List<StoreProduct> products )
	{
		base.Init( products );

		// Only consumables go in managed while all carries every id, so a consumable's id appears
		// in both arrays.
		var consumables = products.FindAll( ( obj ) => { return obj.type == StoreProductType.CONSUMABLE; } );
		var managed = new string[ consumables.Count ];
		var all = new string[ products.Count ];
		for( int i = 0; i < managed.Length; ++i )
			managed[ i ] = consumables[ i ].id;

		for( int i = 0; i < all.Length; ++i )
			all[ i ] = products[ i ].id;

		if( Application.platform == RuntimePlatform.Android )
		{
			pluginClass = new AndroidJavaClass( "com.renrorel.market.Market" );
			bool debug = false;
			pluginClass.CallStatic( "Init", GameSettings.instance.buildSettings.androidPublicKey, managed, all, debug );
		}
	}

	#region    External Events
	public void ExternalOnBillingSupported( string jsonString )
	{
		var json = new JSONWrapper( jsonString );
		// A missing "supported" key counts as supported.
		isBillingSupported = json.GetBool( "supported", true );

		if( Application.platform == RuntimePlatform.Android )
			pluginClass.CallStatic( "GetInventory" );
	}

	public void ExternalOnInventoryResponse( string jsonString )
	{
		var json = new JSONWrapper( jsonString );
		// Cleared first, so the response replaces the previous inventory.
		existingPurchases.Clear();
		json.Get<GoogleStorePurchase>( "purchases", ref existingPurchases );
		var data = new List<StoreProduct>();
		json.Get<StoreProduct>( "products", ref data );
		// Only products already in the list are updated and unknown ids are dropped; each match is
		// refilled through a JSON round trip, which rewrites its id to the same value.
		data.ForEach( ( newObj ) => {
			var obj = products.Find( (oldObj) => { return oldObj.id == newObj.id; } );
			if( obj != null )
				obj.PopulateFromJSON( (JSONWrapper)newObj.ConvertToJSON() );
		} );

		RaiseUpdateEvent();
	}

	public void ExternalOnPurchaseFailed( string jsonString )
	{
		var json = new JSONWrapper( jsonString );
		var purchase = new GoogleStorePurchase();
		// A response without "purchase" reports the failure with a null purchase.
		if( !json.Get<GoogleStorePurchase>( "purchase", ref purchase ) )
			purchase = null;

		RaisePurchaseFailedEvent( purchase, json.GetString( "error" , "Unknown" ));
	}

	public void ExternalOnPurchaseSuccess( string jsonString )
	{
		var json = new JSONWrapper( jsonString );
		
		var purchase = new GoogleStorePurchase();
		json.Get<GoogleStorePurchase>( "purchase", ref purchase );

		// Duplicates are found by GenerateUniqueHash, which for Google purchases is the receipt's
		// orderId.
		if( StoreManager.useLocalDuplicateValidation && validation.Exists( purchase ) )
		{
			RaisePurchaseFailedEvent( purchase, "Local duplicate" );
		}
		else
		{
			// With external validation on, the entry is queued incomplete and success waits for
			// HandleExternalValidation; with it off, the entry is stored complete and success is
			// raised at once.
			validation.Add( purchase, StoreManager.useExternalReceiptValidation );
			if( StoreManager.useExternalReceiptValidation == false )
				RaisePurchaseSuccessEvent( purchase );
		}
	}
	#endregion
	protected override void OnEnable()
	{
		base.OnEnable();
		validation.OnValidation += HandleExternalValidation;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		validation.OnValidation -= HandleExternalValidation;
	}

	void HandleExternalValidation( GoogleStorePurchase purchase )
	{
		// isValid reads the flag written by SetReceiptValidationReponse, so a forced completion
		// counts as valid.
		if( purchase.isValid )
			RaisePurchaseSuccessEvent( purchase );
		else
			RaisePurchaseFailedEvent( purchase, "External validation failed" );
	}

	void Update()
	{
		// Called each frame; Process does nothing while a request is in flight.
		validation.Process();
	}

	protected override void HandleNewSession()
	{
		if( Application.platform == RuntimePlatform.Android )
			pluginClass.CallStatic( "GetInventory" );
	}

	public override bool CanMakePurchases()
	{
		// Stays false until ExternalOnBillingSupported reports otherwise.
		return isBillingSupported;
	}

	public override bool MakePurchase( StoreProduct product )
	{
		if( Application.platform == RuntimePlatform.Android )
			return pluginClass.CallStatic<bool>( "Purchase", product.id );

		return true;
	}

	void OnApplicationQuit()
	{
		if( Application.platform == RuntimePlatform.Android )
			pluginClass.CallStatic( "Dispose" );
	}
}
