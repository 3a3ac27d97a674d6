/*
 * Holds gold and crystal as two currencies whose update events bump localSyncId, marking the
 * collection as changed. JSON load, Reset and the arithmetic operators act on both currencies
 * together.
 */
namespace Client.Data
{

public class ResourceCollectionDef : IJSONEncodable
{
	public int localSyncId;

    public int localSaveSyncId;

	public Currency gold;

	public Currency crystal;

	public ResourceCollectionDef()
	{
			this.gold = new Currency(0);
			this.gold.onUpdateAmount += HandleonUpdateGold;

			this.crystal = new Currency(0);
			this.crystal.onUpdateAmount += HandleonUpdateCrystal;
	}

	private void HandleonUpdateGold (int oldAmount, int newAmount, bool isInstant)
	{
		this.localSyncId++;
	}
	
	private void HandleonUpdateCrystal (int oldAmount, int newAmount, bool isInstant)
	{
		this.localSyncId++;
	}

	/// <summary>
	/// Empty only when both amounts are zero.
	/// </summary>
	public bool isEmpty {
		get {
			return
				this.gold.GetAmount() == 0 &&
				this.crystal.GetAmount() == 0;
		}
	}

	public void Reset() {
			this.gold.SetAmount(0,true);
			this.crystal.SetAmount(0,true);
	}

	public virtual void PopulateFromJSON(JSONWrapper json) {
			this.crystal.SetAmount( json.GetInt("crystal", 0), true);
			this.gold.SetAmount( json.GetInt("gold", 0), true);

		// Zeroed after loading so any counts the handlers added during SetAmount don't mark
		// freshly loaded data as changed.
		this.localSyncId = 0;
	}

	public virtual string ConvertToJSON() {
		JSONWrapper json = new JSONWrapper();
		json.Put("gold", this.gold.GetAmount());
		json.Put("crystal", this.crystal.GetAmount());
		return json.ConvertToJSON();
	}
	
	public void ResetSync() {
		this.localSyncId = 0;
	}

	/// <summary>
	/// Changes a in place and returns that same object, so a + b alters a while b is only read.
	/// </summary>
	public static ResourceCollectionDef operator +(ResourceCollectionDef a, ResourceCollectionDef b) {
			a.gold.AddAmount(b.gold.GetAmount());
			a.crystal.AddAmount(b.crystal.GetAmount());
		return a;
	}
	
	public static ResourceCollectionDef operator -(ResourceCollectionDef a, ResourceCollectionDef b) {
			// Same in-place rule as +, using SpendAmount.
			a.gold.SpendAmount(b.gold.GetAmount());
			a.crystal.SpendAmount(b.crystal.GetAmount());
		return a;
	}
}
}
