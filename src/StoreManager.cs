/*
 * Base class and single access point for store back ends. Its static constructor creates a
 * GameObject with a StoreManagerGoogle component and keeps it as instance, so every static caller
 * talks to that manager. Subclasses override the purchase and restore methods, whose base versions
 * refuse, and report results through the protected Raise methods, which fire static events. Init
 * must supply the product list before GetProduct or GetProductIds run, since both read it without
 * a null check.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StoreManager : StaticScript
{
	#region Static

	/// <summary>
	/// PlayerPrefs key for a running total of successful purchases.
	/// </summary>
	const string PURCHASE_COUNT = "GB_PurchaseCount";

	public static readonly StoreManager instance;
	static StoreManager()
	{
		instance = new GameObject( "StoreManager" ).AddComponent<StoreManagerGoogle>();
	}

	public static event Action<StorePurchase> OnPurchaseSuccess;

	public static event Action<StorePurchase, string> OnPurchaseFailed;

	public static event Action OnRestorePurchasesSuccess;

	public static event Action OnRestorePurchasesFailed;

	public static bool forceDisableValidation = false;

	public static event Action<List<StoreProduct>> OnProductsUpdated;

	public static bool useExternalReceiptValidation {
		get {
			// Both flags need forceDisableValidation off and the matching game setting on.
			return forceDisableValidation == false && GameSettings.instance.definition.usePurchaseValidationExternal;
		}
	}
	public static bool useLocalDuplicateValidation {
		get {
			return forceDisableValidation == false && GameSettings.instance.definition.usePurchaseValidationLocalDuplication;
		}
	}
	#endregion

	protected List<StoreProduct> products;
	public virtual void Init( List<StoreProduct> products )
	{
		this.products = products;
	}

	protected override void Awake()
	{
		base.Awake();
		// Names the object after the runtime type, for example StoreManagerGoogle.
		gameObject.name = GetType().Name;
	}

	protected virtual void Start()
	{
		// Runs session handling once at start; later sessions arrive through the event subscribed
		// in OnEnable.
		HandleNewSession();
	}

	protected virtual void OnEnable()
	{
		SessionHandler.onNewSession += HandleNewSession;
	}

	protected virtual void OnDisable()
	{
		SessionHandler.onNewSession -= HandleNewSession;
	}

	protected virtual void HandleNewSession()
	{

	}

	public virtual bool CanMakePurchases()
	{
		return false;
	}

	public virtual bool MakePurchase( string id )
	{
		var product = GetProduct( id );
		// An unknown id returns false without reaching the product overload.
		return product != null ? MakePurchase( product ) : false;
	}

	public virtual bool MakePurchase( StoreProduct product )
	{
		return false;
	}
	
	public virtual bool CanRestorePurchases()
	{
		return false;
	}
	
	public virtual void RestorePurchases()
	{

	}

	protected void RaiseUpdateEvent()
	{
		if( OnProductsUpdated != null )
			OnProductsUpdated( products );
	}

	protected void RaisePurchaseSuccessEvent( StorePurchase purchase )
	{
		// The count rises before any handler runs, on every success including forced validations.
		PlayerPrefs.SetInt( PURCHASE_COUNT, PlayerPrefs.GetInt( PURCHASE_COUNT, 0 ) + 1 );
		if( OnPurchaseSuccess != null )
			OnPurchaseSuccess( purchase );
	}

	protected void RaisePurchaseFailedEvent( StorePurchase purchase, string reason )
	{
		if( OnPurchaseFailed != null )
			OnPurchaseFailed( purchase, reason );
	}

	protected void RaiseRestorePurchasesSuccessEvent()
	{
		if( OnRestorePurchasesSuccess != null )
			OnRestorePurchasesSuccess();
	}

	protected void RaiseRestorePurchasesFailedEvent()
	{
		if( OnRestorePurchasesFailed != null )
			OnRestorePurchasesFailed();
	}

	public StoreProduct GetProduct( string id )
	{
		// Returns the first product with that id, or null when none matches.
		return products.Find( ( StoreProduct product ) => { return product.id == id; } );
	}

	public string[ ] GetProductIds()
	{
		var ids = new string[ products.Count ];
		var counter = 0;
		foreach( var product in products )
			ids[ counter++ ] = product.id;

		return ids;
	}
}
