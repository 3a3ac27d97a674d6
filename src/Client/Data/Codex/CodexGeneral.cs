/*
 * Holds the game's general tuning data, a single shared instance filled from a JSON document. The
 * instance is created when the class is first used, and its constructor reloads the last document
 * saved in PlayerPrefs, so the values are available before the server sends a fresh copy. Each
 * PopulateFromJSON call replaces the lists, saves the raw JSON back to that cache and then raises
 * OnUpdate so listeners can re-read. The query methods turn the loaded tables into game values: XP
 * level progress, attack ranks, tiered crystal prices for time or gold, currency conversion and
 * offer labels.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

namespace Client.Data.Codex
{
	public class CodexGeneral : IJSONEntity
	{
		/// <summary>
		/// Built during static initialisation, so the cached document is parsed the first time any
		/// member of the class is touched.
		/// </summary>
		public static readonly CodexGeneral instance = new CodexGeneral();
		
		/// <summary>
		/// Raised only at the end of PopulateFromJSON, after every field and the cache have been
		/// updated.
		/// </summary>
		public static event Action OnUpdate;
		
		#region data
		
		public int version { get; private set; }

		private List<SpellInfo> spells = new List<SpellInfo>();
		
		private List<XPLevel> xpLevels = new List<XPLevel>();
		/// <summary>
		/// Copied from the last xpLevels entry on each load; it is not recalculated later.
		/// </summary>
		private int maxXP;

		private List<AttackRankLevel> attackRankLevels = new List<AttackRankLevel>();

		private float crystalCostPerMinute = 1;
		/// <summary>
		/// Read only by the method starting with zzz_, which picks one ratio by threshold;
		/// GetCrystalCostByTime uses crystalCostRatios2 instead.
		/// </summary>
		private List<CrystalTimeRatio> crystalCostRatios = new List<CrystalTimeRatio>();
		private List<CrystalTimeRatio> crystalCostRatios2 = new List<CrystalTimeRatio>();

		private float goldToCrystal = 1;
		private List<GoldCrystalRatio> goldCrystalRatios = new List<GoldCrystalRatio>();

		private List<CurrencyConversion> currencyConversions = new List<CurrencyConversion>();
		private float mineGoldToXP = 10;

		private string crystalOfferText = string.Empty;
		/// <summary>
		/// A value of -1 means the offer has no timer; any other value is compared with the
		/// server-adjusted UTC seconds.
		/// </summary>
		private int crystalOfferExpiry = -1;
		
		private List<CrystalPurchaseInfo> crystalPurchases = new List<CrystalPurchaseInfo>();
		private List<AllyPurchaseInfo> allyPurchases = new List<AllyPurchaseInfo>();
		private List<VillageShieldInfo> villageShields = new List<VillageShieldInfo>();
		private int villageShieldCooldown = 60;

		private List<int> dailyRewardBoundaries = new List<int>();

		private List<ShieldInfo> shields = new List<ShieldInfo>();

		private LorianAlly lorianAlly = new LorianAlly();

		public string leaderboardUpdatedLabel = string.Empty;

		private List<NewsItemInfo> news = new List<NewsItemInfo>();

		public int minGuildLevel = 0;
		public int maxGuildSize = 20;
		private List<EventInfo> events = new List<EventInfo>();
		
		public float killShotChance;
		public float killShotChance_S_S;
		public float killShotChance_S_A;
		public float killShotChance_S_M;
		public float killShotChance_S_C;
		public float killShotChance_A_S;
		public float killShotChance_A_A;
		public float killShotChance_A_M;
		public float killShotChance_A_C;
		public float killShotChance_M_S;
		public float killShotChance_M_A;
		public float killShotChance_M_M;
		public float killShotChance_M_C;
		public float killShotChance_C_S;
		public float killShotChance_C_A;
		public float killShotChance_C_M;
		public float killShotChance_C_C;

		public int promoButtonLevel = 4;

		#endregion

		/// <summary>
		/// Runs once, for the static instance; an empty cache leaves every field at its initialiser
		/// default.
		/// </summary>
		public CodexGeneral()
		{
			if(!string.IsNullOrEmpty(cache))
				PopulateFromJSON(new JSONWrapper(cache));
		}

		/// <summary>
		/// Round-trips the whole codex document as one PlayerPrefs string, written by every
		/// successful PopulateFromJSON.
		/// </summary>
		public static string cache 
		{
			get { return PlayerPrefs.GetString("FreezerCodex", string.Empty); }
			set { PlayerPrefs.SetString("FreezerCodex", value); }
		}
		
		public void PopulateFromJSON(JSONWrapper json)
		{
			if(json == null) throw new UnityException("NOPE");
			
			this.version = json.GetInt("version", 0);

			// Each list is cleared before Get so a reload replaces the entries instead of
			// appending to them; scalars such as crystalCostPerMinute are passed by ref with no
			// reset.
			spells.Clear();
			json.Get<SpellInfo>("spells", ref spells);
			
			xpLevels.Clear();
			json.Get<XPLevel>("xpLevels", ref xpLevels);

			attackRankLevels.Clear();
			json.Get<AttackRankLevel>("attackRankLevels", ref attackRankLevels);

			// Gives levels 1-based ids in document order, for example the third entry gets id 3,
			// which matches the xpLevel - 1 indexing in GetXPToReachLevel.
			int count = 1;
			xpLevels.ForEach(obj => { obj.id = count; count++; });
			maxXP = xpLevels[xpLevels.Count - 1].xp;

			json.Get("crystalCostPerMinute", ref crystalCostPerMinute);
			crystalCostRatios.Clear();
			json.Get<CrystalTimeRatio>("crystalCostRatios", ref crystalCostRatios);
			crystalCostRatios2.Clear();
			json.Get<CrystalTimeRatio>("crystalCostRatios2", ref crystalCostRatios2);

			json.Get("goldToCrystal", ref goldToCrystal);
			goldCrystalRatios.Clear();
			json.Get<GoldCrystalRatio>("goldCrystalRatios", ref goldCrystalRatios);

			currencyConversions.Clear();
			json.Get<CurrencyConversion>("currencyConversions", ref currencyConversions);

			json.Get("crystalOfferText", ref crystalOfferText);
			json.Get("crystalOfferExpiry", ref crystalOfferExpiry);

			crystalPurchases.Clear();
			json.Get<CrystalPurchaseInfo>("crystalPurchases", ref crystalPurchases);

			allyPurchases.Clear();
			json.Get<AllyPurchaseInfo>("allyPurchases", ref allyPurchases);

			villageShields.Clear();
			json.Get<VillageShieldInfo>("villageShields", ref villageShields);
			json.Get("villageShieldCooldown", ref villageShieldCooldown);

			dailyRewardBoundaries.Clear();
			json.Get("dailyRewardBoundaries", ref dailyRewardBoundaries);

			json.Get("mineGoldToXP", ref mineGoldToXP);

			shields.Clear();
			json.Get<ShieldInfo>("shields", ref shields);

			json.Get<LorianAlly>("lA", ref lorianAlly);

			json.Get("lUL", ref leaderboardUpdatedLabel);

			news.Clear();
			json.Get<NewsItemInfo>("news", ref news);

			json.Get("mGL", ref minGuildLevel);
			json.Get("mGS", ref maxGuildSize);

			events.Clear();
			json.Get<EventInfo>("events", ref events);

			json.Get("kSC", ref killShotChance);
			
			json.Get("kSC_S_S", ref killShotChance_S_S);
			json.Get("kSC_S_A", ref killShotChance_S_A);
			json.Get("kSC_S_M", ref killShotChance_S_M);
			json.Get("kSC_S_C", ref killShotChance_S_C);

			json.Get("kSC_A_S", ref killShotChance_A_S);
			json.Get("kSC_A_A", ref killShotChance_A_A);
			json.Get("kSC_A_M", ref killShotChance_A_M);
			json.Get("kSC_A_C", ref killShotChance_A_C);

			json.Get("kSC_M_S", ref killShotChance_M_S);
			json.Get("kSC_M_A", ref killShotChance_M_A);
			json.Get("kSC_M_M", ref killShotChance_M_M);
			json.Get("kSC_M_C", ref killShotChance_M_C);

			json.Get("kSC_C_S", ref killShotChance_C_S);
			json.Get("kSC_C_A", ref killShotChance_C_A);
			json.Get("kSC_C_M", ref killShotChance_C_M);
			json.Get("kSC_C_C", ref killShotChance_C_C);

			json.Get("pBL", ref promoButtonLevel);

			// The cache is written before listeners run, so a restart reloads exactly the document
			// they saw.
			cache = json.ToString();
			
			RaiseUpdateEvent();
		}

		public int GetMaxXP()
		{
			return maxXP;
		}

		/// <summary>
		/// Finds the first level whose xp is above the given amount, capped at the last index, and
		/// treats the level before it as current. With thresholds 0, 100, 300 and xp 150 the loop
		/// stops at i = 2, so current is the 100 level, next is the 300 level and percent is 50 /
		/// 200 = 0.25. Because i never passes Count - 1, nextLevel is always set to an entry.
		/// </summary>
		public XPStatus GetXPStatus(int xp)
		{
			int i = 0;
			while(i < xpLevels.Count - 1 && xp >= xpLevels[i].xp) i++;

			XPStatus xpStatus = new XPStatus();
			xpStatus.xp = xp;
			if(i > 1) xpStatus.previousLevel = xpLevels[i - 2];
			xpStatus.currentLevel = xpLevels[i - 1];
			if(i < xpLevels.Count)
			{
				xpStatus.nextLevel = xpLevels[i];
				xpStatus.percent = (xp - xpStatus.currentLevel.xp) / (float)(xpStatus.nextLevel.xp - xpStatus.currentLevel.xp);
			}
			return xpStatus;
		}

		public int GetXPToReachLevel(int xpLevel)
		{
			return xpLevels[xpLevel - 1].xp;
		}

		/// <summary>
		/// Returns the first rank whose amount is above xpLevel, capped at the last rank. With
		/// amounts 5, 10, 20 and xpLevel 7 this gives levelId 1 and previousLevelAmount 5.
		/// </summary>
		public AttackRankLevelInst GetAttackRankByXPLevel(int xpLevel)
		{
			int i = 0;
			while(i < attackRankLevels.Count - 1 && xpLevel >= attackRankLevels[i].amount) i++;

			return new AttackRankLevelInst() { level = attackRankLevels[i], levelId = i, previousLevelAmount = (i > 0) ? attackRankLevels[i - 1].amount : 0 };
		}

		public int GetLatestNewsId()
		{
			if(news.Count == 0) return -1;
			return news[news.Count - 1].itemId;
		}

		public NewsItemInfo GetNewsItemById(int id)
		{
			return news.Find(obj => obj.itemId == id);
		}

		public EventInfo GetActiveEvent()
		{
			if(events.Count > 0) return events[0];
			return null;
		}

		public void TestCrystalRatios()
		{
			List<int> minutes = new List<int>();
			minutes.Add(30);
			minutes.Add(60);
			minutes.Add(300);
			minutes.Add(1200);
			minutes.Add(1740);
			minutes.Add(1800);
			minutes.Add(1860);
			minutes.Add(3600);
			minutes.Add(18000);
			minutes.Add(180000);

			string results = string.Empty;
			Debug.Log(results);
		}
		
		/// <summary>
		/// Prices time in tiers: each crystalCostRatios2 entry covers up to minTime minutes at
		/// ratio minutes per crystal, and every tier is rounded up on its own. With tiers (60, 2)
		/// and (240, 4), 7200 seconds is 120 minutes, giving 30 + 15 = 45 crystals. Each pass uses
		/// up one tier, so the list has to cover the whole duration.
		/// </summary>
		public int GetCrystalCostByTime(int seconds)
		{
			if(!ClientManager.client.isLoggedIn) return 0;
			
			float minutes = seconds / 60f;
			int cost = 0;
			int i = 0;
			while(minutes > 0)
			{
				CrystalTimeRatio crystalTimeRatio = crystalCostRatios2[i];
				float minutesToAdd = Mathf.Min(crystalTimeRatio.minTime, minutes);
				cost += Mathf.CeilToInt(minutesToAdd / (float)crystalTimeRatio.ratio);
				minutes -= minutesToAdd;
				i++;
			}
			// The DPC promo halves the cost and truncates, so 45 becomes 22.
			if(ClientManager.client.currentPromo.type == Promo.Type.DPC) cost = (int)(cost * 0.5f);
			return cost;
		}

		/// <summary>
		/// Scans from the last entry down for the highest minTime that the time in seconds reaches,
		/// using ratio 1 if none matches, then divides the minutes, rounded up, by that ratio. For
		/// example, 90 seconds counts as 2 minutes.
		/// </summary>
		public int zzz_GetCrystalCostByTime(int time)
		{
			if(!ClientManager.client.isLoggedIn) return 0;

			int i = crystalCostRatios.Count - 1;
			float ratio = 1;
			while(i >= 0)
			{
				if(time >= crystalCostRatios[i].minTime)
				{
					ratio = crystalCostRatios[i].ratio;
					break;
				}
				i--;
			}
			return Mathf.RoundToInt((Mathf.Ceil(time / 60f) / ratio));
		}
		
		/// <summary>
		/// The same tiered scheme as GetCrystalCostByTime, with goldCrystalRatios tiers measured in
		/// gold through minGold.
		/// </summary>
		public int GetCrystalCostByGold(int goldToGet)
		{
			if(!ClientManager.client.isLoggedIn) return 0;
			
			int cost = 0;
			int i = 0;
			while(goldToGet > 0)
			{
				GoldCrystalRatio goldCrystalRatio = goldCrystalRatios[i];
				int goldToAdd = Mathf.Min(goldCrystalRatio.minGold, goldToGet);
				cost += Mathf.CeilToInt(goldToAdd / (float)goldCrystalRatio.ratio);
				goldToGet -= goldToAdd;
				i++;
			}
			if(ClientManager.client.currentPromo.type == Promo.Type.DPC) cost = (int)(cost * 0.5f);
			return cost;
		}

		public int GetMineGoldToXP(int mineGold)
		{
			// For example, 37 gold at the default ratio of 10 gives 3.7, which rounds to 4 XP.
			return Mathf.RoundToInt(mineGold / mineGoldToXP);
		}

		public XPLevel GetXPLevelForUsables()
		{
			foreach (XPLevel xpLevel in xpLevels)
				if(xpLevel.itemSlots > 0) return xpLevel;
			return null;
		}
		
		/// <summary>
		/// Adds up pips rank by rank until levelId fits. With pips 3 and 4, levelId 5 lands in rank
		/// id 1 with pips 4 - (7 - 5) - 1 = 1. An id past the total returns the last rank with pips
		/// left at the default.
		/// </summary>
		public XPLevelDef GetXPRankLevel(int levelId)
		{
			int levels = 0;
			int finalLevelId = 0;
			foreach(AttackRankLevel attackRankLevel in attackRankLevels)
			{
				levels += attackRankLevel.pips;
				if(levelId <= levels)
					return new XPLevelDef
					{
						attackRank = attackRankLevel,
						id = finalLevelId,
						pips = attackRankLevel.pips - (levels - levelId) - 1
					};
				finalLevelId++;
			}
			return new XPLevelDef
			{
				attackRank = attackRankLevels[attackRankLevels.Count - 1],
				id = attackRankLevels.Count - 1
			};
		}

		/// <summary>
		/// Returns 0 when no conversion matches the code; the first match wins, and the decimal
		/// price is cast to float before it is multiplied.
		/// </summary>
		public double ConvertCurrencyToEuro(string currencyCode, decimal price)
		{
			foreach (CurrencyConversion currencyConversion in currencyConversions)
				if(currencyConversion.code == currencyCode) return (float)(price) * currencyConversion.ratio;
			return 0;
		}

		/// <summary>
		/// When a timer is set, the custom text and the countdown appear only until expiry; after
		/// that the default label is shown even if offer text exists. With no timer (-1), non-empty
		/// offer text replaces the default.
		/// </summary>
		public string GetCrystalOfferText()
		{
			string text = "SKYLITHIUM CRYSTAL";
			if(crystalOfferExpiry > -1)
			{
				if(crystalOfferExpiry > ClientManager.client.serverAdjustedUTC.sec)
				{
					if(crystalOfferText.Length > 0) text = crystalOfferText;
					text += " - " + Mathf.FloorToInt(ClientManager.client.SecondsUntil(crystalOfferExpiry)).FormatTimeLeft() + " left!";
				}
			}
			else if(crystalOfferText.Length > 0) text = crystalOfferText;
			return text;
		}

		public List<CrystalPurchaseInfo> GetCrystalPurchases()
		{
			// Clones each entry, so putting offerAmount into amount during a live offer leaves the
			// stored entries unchanged.
			List<CrystalPurchaseInfo> copy = new List<CrystalPurchaseInfo>();
			foreach(CrystalPurchaseInfo crystalPurchaseInfo in crystalPurchases)
			{
				CrystalPurchaseInfo crystalPurchaseInfoCopy = crystalPurchaseInfo.Clone();
				if(crystalPurchaseInfoCopy.offerExpiry > ClientManager.client.serverAdjustedUTC.sec) crystalPurchaseInfoCopy.amount = crystalPurchaseInfoCopy.offerAmount;
				copy.Add(crystalPurchaseInfoCopy);
			}
			return copy;
		}
		
		/// <summary>
		/// Returns the stored list itself, so callers share it with later reloads, which Clear and
		/// refill it in place.
		/// </summary>
		public List<AllyPurchaseInfo> GetAllyPurchases()
		{
			return allyPurchases;
		}

		public List<VillageShieldInfo> GetVillageShields()
		{
			return villageShields;
		}

		public int GetVillageShieldCooldown()
		{
			return villageShieldCooldown;
		}

		public LorianAlly GetLorianAlly()
		{
			return lorianAlly;
		}

		public List<ShieldInfo> GetShields()
		{
			return shields;
		}

		/// <summary>
		/// Returns 120 whatever id is passed.
		/// </summary>
		public int GetDailyRewardByLevel(int id)
		{
			return 120;
		}

		private void RaiseUpdateEvent()
		{
			if(OnUpdate != null) OnUpdate();
		}
	}
}
