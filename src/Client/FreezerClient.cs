/*
 * Game client built on the generic GameClient. Every outgoing request carries the bundle version
 * and each codex's version, and every successful response may refresh codex tables and the user
 * data held in FreezerUserData3. On construction it restores the feed read markers from
 * PlayerPrefs and wipes local storage when the server mode differs from the last run. Init must
 * run before any response is processed or any tick runs, because ProcessResult, RunIntervalUpdate
 * and CustomUpdate dereference userData. RunIntervalUpdate counts ticks and pings once the count
 * passes the configured interval, and every send resets that count.
 */
using System;
using System.Collections.Generic;
using DravaRel;
using UnityEngine;
using Client.Data;
using Client.Data.Codex;
using Client.Data.User;

namespace Client
{
	public class FreezerClient : GameClient<FreezerUser> {

		public FreezerUserData2 zzz_userData2 {get;private set;}
		
		public FreezerUserData3 userData {get; private set;}

		public static string clientVersion = "0.1.33";
		/// <summary>
		/// Number of RunIntervalUpdate ticks since the last request went out; reset to zero in
		/// Send(AuthWWW).
		/// </summary>
		private int intervalCount = 0;
		public int codexVersion = 0;
		/// <summary>
		/// The lastRead ids persist through PlayerPrefs by way of the setters below; the latest ids
		/// are overwritten from the betaFeedId and aFId response keys.
		/// </summary>
		public string lastReadBetaFeedId = string.Empty;
		public string latestBetaFeedId = string.Empty;
		public string lastReadAllianceFeedId = string.Empty;
		public string latestAllianceFeedId = string.Empty;
		/// <summary>
		/// Replaced by a response's promo key when present; starting as an empty Promo keeps it
		/// non-null before the first reply.
		/// </summary>
		public Promo currentPromo = new Promo ();


		public FreezerClient (string serverHost, ServerMode mode) : base(serverHost, mode) {
			// Restores the read markers saved by SetLastReadBetaFeedId and
			// SetLastReadAllianceFeedId, defaulting to empty on first launch.
			lastReadBetaFeedId = PlayerPrefs.GetString ("lastReadBetaFeedId", string.Empty);
			lastReadAllianceFeedId = PlayerPrefs.GetString ("lastReadAllianceFeedId", string.Empty);

			// The server mode is stored as its enum name; when it differs from the stored name, or
			// nothing is stored yet, the whole local storage is deleted so cached data from
			// another mode is discarded.
			string prevServer = PlayerPrefs.GetString ("server", string.Empty);
			string currServer = mode.ToString ();
			if (currServer != prevServer) {
				storage.Delete ();
			}
			// Written after the comparison, so the next launch compares against this mode.
			PlayerPrefs.SetString ("server", currServer);
		}

		/// <summary>
		/// Adds nothing beyond the base behaviour.
		/// </summary>
		public override void Send<U>(U request, Action<U, AuthWWW.Result> onComplete) {
			base.Send (request, onComplete);
		}

		/// <summary>
		/// Updates the in-memory id and persists it, so the constructor restores it on the next
		/// launch.
		/// </summary>
		public void SetLastReadBetaFeedId(string newId){
			lastReadBetaFeedId = newId;
			PlayerPrefs.SetString ("lastReadBetaFeedId", newId);
		}

		public void SetLastReadAllianceFeedId(string newId){
			lastReadAllianceFeedId = newId;
			PlayerPrefs.SetString ("lastReadAllianceFeedId", newId);
		}

		#region User Data

		/// <summary>
		/// base.Init runs first, then a fresh FreezerUserData3 is built on the storage; userData
		/// stays null until this is called.
		/// </summary>
		public override void Init() {
			base.Init ();
			userData = new FreezerUserData3 ();
			userData.Init (storage);			
		}



		/// <summary>
		/// Hook for every outgoing request: after base.Send has run, it appends the bundle version
		/// and one version number per codex. These cXxV fields pair with the cXx keys that
		/// ProcessResult reads back.
		/// </summary>
		protected override void Send(AuthWWW www) {

			// Sending anything restarts the ping countdown kept by RunIntervalUpdate.
			intervalCount = 0;

			base.Send(www);

			www.form.Add("bV", GameSettings.instance.buildSettings.bundleVersion);

			//codex data
			www.form.Add ("cAcV", CodexAchievements.instance.version);
			www.form.Add ("cBoV", CodexBoosts.instance.version);
			www.form.Add ("cBuV", CodexBuffs.instance.version);
			www.form.Add ("cDeV", CodexDefences.instance.version);
			www.form.Add ("cEnV", CodexEnchantments.instance.version);
			www.form.Add ("cGeV", CodexGeneral.instance.version);
			www.form.Add ("cItV", CodexItems.instance.version);
			www.form.Add ("cLeV", CodexLexicon.instance.version);
			www.form.Add ("cLoV", CodexLocations.instance.version);
			www.form.Add ("cMaV", CodexMarket.instance.version);
			www.form.Add ("cMiV", CodexMissions.instance.version);
			www.form.Add ("cPsV", CodexPersons.instance.version);
			www.form.Add ("cPeV", CodexPets.instance.version);
			www.form.Add ("cUnV", CodexUnits.instance.version);
			www.form.Add ("cViV", CodexVillage.instance.version);
			www.form.Add ("cWoV", CodexWorld.instance.version);
		
		}

		/// <summary>
		/// Applies a reply in a fixed order: codex tables, user data, dispo messages, alliance,
		/// feed ids, the item refresh and the promo. On error only the base handling and
		/// User.CheckNew run.
		/// </summary>
		protected override void ProcessResult(ClientRequest request, AuthWWW.Result result, MongoDate requestStartTime) {
			if (result.error == null) {

				// A client that is not logged in but holds more than 100 XP locally is logged out
				// instead of applying the reply; for example, 150 XP while logged out triggers
				// Logout. The early return also skips base.ProcessResult and User.CheckNew.
				if (!this.isLoggedIn && userData.resources.GetXP () > 100) { //user data has been stored, but need to log the user out
					this.Logout ();
					return;
				}

				Debug.Log ("--result.json:" + result.json);

				// Each codex key, cAc through cWo, is optional; a codex is repopulated only when
				// its key is present, so absent keys leave the cached tables as they are.
				JSONWrapper codexJson = new JSONWrapper();

				if (result.json.Get ("cAc", ref codexJson)) {
					CodexAchievements.instance.PopulateFromJSON (codexJson);
				}
				JSONWrapper boostsJson = new JSONWrapper();
				if (result.json.Get ("cBo", ref boostsJson)) {
					CodexBoosts.instance.PopulateFromJSON (boostsJson);
				}
				JSONWrapper buffsJson = new JSONWrapper();
				if (result.json.Get ("cBu", ref buffsJson)) {
					CodexBuffs.instance.PopulateFromJSON (buffsJson);
				}
				JSONWrapper defencesJson = new JSONWrapper();
				if (result.json.Get ("cDe", ref defencesJson)) {
					CodexDefences.instance.PopulateFromJSON (defencesJson);
				}
				JSONWrapper enchantmentsJson = new JSONWrapper();
				if (result.json.Get ("cEn", ref enchantmentsJson)) {
					CodexEnchantments.instance.PopulateFromJSON (enchantmentsJson);
				}
				JSONWrapper generalJson = new JSONWrapper();
				if (result.json.Get ("cGe", ref generalJson)) {
					CodexGeneral.instance.PopulateFromJSON (generalJson);
				}
				JSONWrapper itemsJson = new JSONWrapper();
				if (result.json.Get ("cIt", ref itemsJson)) {
					CodexItems.instance.PopulateFromJSON (itemsJson);
				}
				JSONWrapper lexiconJson = new JSONWrapper();
				if (result.json.Get ("cLe", ref lexiconJson)) {
					CodexLexicon.instance.PopulateFromJSON (lexiconJson);
				}
				JSONWrapper locationsJson = new JSONWrapper();
				if (result.json.Get ("cLo", ref locationsJson)) {
					CodexLocations.instance.PopulateFromJSON (locationsJson);
				}
				JSONWrapper marketJson = new JSONWrapper();
				if (result.json.Get ("cMa", ref marketJson)) {
					CodexMarket.instance.PopulateFromJSON (marketJson);
				}
				JSONWrapper missionsJson = new JSONWrapper();
				if (result.json.Get ("cMi", ref missionsJson)) {
					CodexMissions.instance.PopulateFromJSON (missionsJson);
				}
				JSONWrapper personsJson = new JSONWrapper();
				if (result.json.Get ("cPs", ref personsJson)) {
					CodexPersons.instance.PopulateFromJSON (personsJson);
				}
				JSONWrapper petsJson = new JSONWrapper();
				if (result.json.Get ("cPe", ref petsJson)) {
					CodexPets.instance.PopulateFromJSON (petsJson);
				}
				JSONWrapper unitsJson = new JSONWrapper();
				if (result.json.Get ("cUn", ref unitsJson)) {
					CodexUnits.instance.PopulateFromJSON (unitsJson);
				}
				JSONWrapper villageJson = new JSONWrapper();
				if (result.json.Get ("cVi", ref villageJson)) {
					CodexVillage.instance.PopulateFromJSON (villageJson);
				}
				JSONWrapper worldJson = new JSONWrapper();
				if (result.json.Get ("cWo", ref worldJson)) {
					CodexWorld.instance.PopulateFromJSON (worldJson);
				}

				//Populate the userData (UserData3)

				JSONWrapper ud3Data = new JSONWrapper();

				// A full i_uD3 block repopulates the whole user data at once. Only when it is
				// absent are the per-section keys below applied, each one optional.
				if (result.json.Get ("i_uD3", ref ud3Data)){

					Debug.Log ("POPULATE USERDATA3 FROM SERVER");
					this.userData.PopulateFromJSON (ud3Data);

				}else{
					JSONWrapper profileData = new JSONWrapper();
					if (result.json.Get ("i_uD3_pr", ref profileData)) {
						Debug.Log ("POPULATE PROFILE FROM SERVER");
						this.userData.profile.PopulateFromJSON (profileData);
					}
					JSONWrapper defencesData = new JSONWrapper();
					// A full defence set under i_uD3_d takes precedence; otherwise regions "a" and
					// "b" may arrive separately under their own keys.
					if (result.json.Get ("i_uD3_d", ref defencesData)) {
						this.userData.defences.PopulateFromJSON (defencesData);
					}else{
						JSONWrapper defenceAData = new JSONWrapper();
						if (result.json.Get ("i_uD3_dA", ref defenceAData)) {
							Debug.Log ("POPULATE DEFENCE A FROM SERVER");

							this.userData.defences.GetDefenceByRegion("a").PopulateFromJSON (defenceAData);
						}
						JSONWrapper defenceBData = new JSONWrapper();
						if (result.json.Get ("i_uD3_dB", ref defenceBData)) {
							Debug.Log ("POPULATE DEFENCE B FROM SERVER");

							this.userData.defences.GetDefenceByRegion("b").PopulateFromJSON (defenceBData);
						}
					}
					JSONWrapper inventoryData = new JSONWrapper();
					if (result.json.Get ("i_uD3_in", ref inventoryData)) {
						Debug.Log ("POPULATE INVENTORY FROM SERVER");

						this.userData.inventory.PopulateFromJSON (inventoryData);
					}
					JSONWrapper missionsData = new JSONWrapper();
					if (result.json.Get ("i_uD3_mi", ref missionsData)) {
						Debug.Log ("POPULATE MISSIONS FROM SERVER");

						this.userData.missions.PopulateFromJSON (missionsData);
					}
					JSONWrapper villageData = new JSONWrapper();
					if (result.json.Get ("i_uD3_vi", ref villageData)) {
						Debug.Log ("POPULATE VILLAGE FROM SERVER");

						this.userData.village.PopulateFromJSON (villageData);
					}

					JSONWrapper resourceData = new JSONWrapper();
					if (result.json.Get ("i_uD3_re", ref resourceData)) {
						Debug.Log ("POPULATE RESOURCES FROM SERVER");
						this.userData.resources.PopulateFromJSON (resourceData);
					}

					JSONWrapper statsData = new JSONWrapper();
					if (result.json.Get ("i_uD3_st", ref statsData)) {
						Debug.Log ("POPULATE STATS FROM SERVER");
						this.userData.stats.PopulateFromJSON (statsData);
					}

				}


				// Only the CrystalPurchase type has a case; messages of any other type pass
				// through without effect.
				List<DispoMessage> dMsgs = new List<DispoMessage> ();
				if (result.json.Get<DispoMessage> ("i_dMsgs", ref dMsgs)) {
					foreach(DispoMessage msg in dMsgs){
						switch (msg.type) {
						case DispoMessage.Type.CrystalPurchase:
							// Opens the purchase-success overlay; its close callback closes the
							// current window only when that window is a TinyMessageMenu.
							WindowManager2.GetInstance().OpenWindowOverlay<PurchaseCrystalSuccessMenu>(new PurchaseCrystalSuccessMenuParams(){
								purchaseId = msg.purchaseId,
								amount = msg.purchaseAmount,
								closeFunc = ()=>{
									if(WindowManager2.GetInstance().currentWindow is TinyMessageMenu){
										WindowManager2.GetInstance().CloseWindow();
									}
								}
							});
							break;
						}
				
					}
				}

				JSONWrapper allianceJson = new JSONWrapper();
				// Alliance data arrives under its own key and is applied whether or not the i_uD3
				// block was present.
				if (result.json.Get ("uD2A", ref allianceJson)) {
					Debug.Log ("POPULATE ALLIANCE FROM SERVER");
					this.userData.alliance.PopulateFromJSON (allianceJson);
				}

				// The latest feed ids come from betaFeedId and aFId; their lastRead counterparts
				// change only through the setters.
				result.json.Get<string> ("betaFeedId", ref latestBetaFeedId);
				result.json.Get<string> ("aFId", ref latestAllianceFeedId);

				//Update the global items
				this.userData.inventory.InitItems();

				//the current promotion
				result.json.Get<Promo>("promo", ref currentPromo);
			}
			
			// Runs for both success and error; the Logout branch above is the only path that skips
			// it.
			base.ProcessResult(request, result, requestStartTime);
			User.CheckNew();
		}




		/// <summary>
		/// Sends a bare FreezerRequest, whose command is guest.ping. Its Populate still attaches
		/// pending user-data changes, so a ping also uploads local state.
		/// </summary>
		public void SendPing() {
			this.Send(new FreezerRequest());
		}

		/// <summary>
		/// For example, with pingInterval 10, the eleventh call since the last send pings, because
		/// the count must exceed the interval, and only when logged in or offline. The send resets
		/// the count to zero.
		/// </summary>
		public void RunIntervalUpdate() {
			intervalCount++;

			userData.RunIntervalUpdate ();

			if (intervalCount > GameSettings.instance.definition.pingInterval) {
				if (this.isLoggedIn || ClientManager.isOffline) {
					SendPing();
				}
			}

			//Is there any camp raids that have taken place. 
			ClientManager.client.userData.stats.CheckForRaidCampAttack ();
		}
		#endregion
		#region User Data

		//Called every frame
		public void CustomUpdate(){
			// Per-frame forwarding to the user data; needs Init to have run.
			userData.CustomUpdate ();
		}

		#endregion

	}
}
