/*
 * Keeps a persistent queue of purchases awaiting server validation. Add records a purchase, Exists
 * checks for one by unique hash, and Process, called each frame, starts at most one request at a
 * time for an incomplete entry last tried over 30 seconds ago. A response with a result, or the
 * fallback after enough attempts, completes the entry, passes the response to the purchase and
 * raises OnValidation; otherwise the entry waits for a later try. The history is saved to
 * PlayerPrefs as JSON after each add and each response.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class StoreValidation<T> : MonoBehaviour where T : StorePurchase, new()
{
	const int ERROR_CODE_INVALID_PARAMS = 1;
	const int ERROR_CODE_INVALID_SECURITY_KEY = 104;
	/// <summary>
	/// Forced completion needs attempts above this, so from the fourth attempt on.
	/// </summary>
	const int MAX_ATTEMPTS_BEFORE_SUCCESS = 3;
	const int TIME_BETWEEN_ATTEMPTS = 30; // seconds
	/// <summary>
	/// Static, so all instances with the same T share one history, and each new instance reloads it
	/// from storage.
	/// </summary>
	static List<ValidationState<T>> purchaseHistory = new List<ValidationState<T>>();

	public event Action<T> OnValidation;

	public StoreValidation()
	{
		ForceLoad();
	}

	static string cache
	{
		get {
			// "{}" makes the first load start from an empty object.
			return PlayerPrefs.GetString( "StoreValidationCache", "{}" );
		}

		set {
			PlayerPrefs.SetString( "StoreValidationCache", value );
			PlayerPrefs.Save();
		}
	}

	public bool Exists( T purchase )
	{
		return purchaseHistory.Find( (obj) => { return obj.data.GenerateUniqueHash() == purchase.GenerateUniqueHash(); } ) != null;
	}
	
	public void Add( T purchase, bool validate )
	{
		// Without validation the entry is stored complete, so Process never picks it.
		purchaseHistory.Add( new ValidationState<T>( purchase ) { complete = !validate } );
		ForceSave();
	}

	void RaiseValidationCompleteEvent( T data )
	{
		if( OnValidation != null )
			OnValidation( data );
	}

	ValidationState<T> current = null;
	public void Process()
	{
		if( current != null )
			return;

		var unverified = purchaseHistory.FindAll( ( obj ) => {
			// E.g. an entry tried 10 seconds ago waits, while one tried 31 seconds ago qualifies.
			return obj.complete == false && ( DateTime.Now - obj.lastAttempt ).TotalSeconds > TIME_BETWEEN_ATTEMPTS;
		} );
		if( unverified.Count == 0 )
			return;

		// The comparer puts later lastAttempt values first, so the most recently tried eligible
		// entry is sent.
		unverified.Sort( ( x, y ) => { return ( x.lastAttempt < y.lastAttempt ) ? 1 : -1; } );
		current = unverified[ 0 ];
		// Stamping the time before sending keeps this entry out of selection for the next 30
		// seconds.
		current.lastAttempt = DateTime.Now;
		++current.attempts;

		www = new AuthWWW( "http://receipts.example", "YOUR_VALIDATION_KEY" );
		www.form.Add( "cmd", "validate" );
		www.form.Add( "receipt", current.data.rawReceipt );
		www.Send( HandleValidationResponse );
	}

	AuthWWW www = null;
	void HandleValidationResponse( AuthWWW.Result response )
	{
		if( response.error == null )
		{
			if( response.json.data.Contains( "result" ) )
			{
				// Any "result" completes normally; without one, only attempts above three force
				// success, and earlier attempts leave the entry for a retry.
				CompleteCurrent( response.json, false );
			}
			else if( current.attempts > MAX_ATTEMPTS_BEFORE_SUCCESS )
			{
				// fall back and just mark the purchase as complete
				CompleteCurrent( response.json, true );
			}
		}
		else
		{
			// Errors that report IsControlledError never force completion, however many attempts.
			if( !response.error.IsControlledError() && current.attempts > MAX_ATTEMPTS_BEFORE_SUCCESS )
			{
				// fall back and just mark the purchase as complete
				CompleteCurrent( response.json, true );
			}
		}

		// Clearing current lets the next Process start a request; an entry left incomplete is
		// picked again after 30 seconds.
		current = null;
		ForceSave();
	}

	void CompleteCurrent( JSONWrapper json, bool forceSuccess )
	{
		current.complete = true;
		current.data.SetReceiptValidationReponse( json, forceSuccess );
		RaiseValidationCompleteEvent( current.data );
		current = null;
	}

	public void ForceLoad()
	{
		purchaseHistory.Clear();
		var json = new JSONWrapper( cache );
		json.Get<ValidationState<T>>( "history", ref purchaseHistory );
	}

	public void ForceSave()
	{
		// Reading the existing cache first keeps any other keys it holds.
		var json = new JSONWrapper( cache );
		json.Put<ValidationState<T>>( "history", purchaseHistory );
		cache = json.ToString();
	}

	class ValidationState<U> : IJSONEncodable, IJSONEntity where U : StorePurchase, new()
	{
		public U data;
		public bool complete;
		public int attempts;
		/// <summary>
		/// lastAttempt is not saved, so entries loaded from storage start a day back and are
		/// eligible at once.
		/// </summary>
		public DateTime lastAttempt = DateTime.Now.AddDays( -1 );

		public ValidationState()
		{
			data = new U();
			lastAttempt = DateTime.Now.AddDays( -1 );
		}
		
		public ValidationState( U data )
		{
			this.data = data;
		}

		public void PopulateFromJSON( JSONWrapper json )
		{
			json.Get( "data", ref data );
			json.Get( "complete", ref complete );
			json.Get( "attempts", ref attempts );
		}

		public string ConvertToJSON()
		{
			var json = new JSONWrapper();
			json.Put( "data", data );
			json.Put( "complete", complete );
			json.Put( "attempts", attempts );
			return json.ToString();
		}
	}
}
