/*
 * A top-bar HUD showing gold, crystals, XP and level, driven by resource change events from the
 * client's user data. OnEnable subscribes to those events and pushes the current values instantly.
 * Later gold changes count up over one to three seconds in Update, with looping sound and
 * particles. Presses on the crystal, XP and gold buttons open menus, but only when no window is
 * open.
 */
using Client;
using Client.Data;
using UnityEngine;

public class TopInfo : MonoBehaviour
{
	public InputElement crystalButton;
	public InputElement xpInfoButton;
	public InputElement goldButton;

	public GeekSprite goldBar;
	public GeekSprite xpBar;
	public tk2dTextMesh levelLabel;
	public tk2dTextMesh goldAmountLabel;
	public tk2dTextMesh crystalAmountLabel;
	public tk2dTextMesh xpAmountLabel;

	public ParticleSystem collectGoldAnim;
	public Transform rightGoldPoint;
	public Location location;
	public AudioClip collectGoldClip;

	public Transform attackRankHolder;
	public GameObject attackRank2Prefab;

	private AttackRank2Icon attackRank2Icon;

	private float targetGold;
	private float currentGold;

	private bool isTickingGold;

	private float startTickTime;
	private int startTickGold;
	private float tickLength;

	void OnEnable()
	{
		crystalButton.inputAction += HandleinputAction;
		xpInfoButton.inputAction += HandleinputAction;
		goldButton.inputAction += HandleinputAction;

		ClientManager.client.userData.resources.gold.onUpdateAmount += HandleOnGoldUpdated;
		ClientManager.client.userData.resources.crystal.onUpdateAmount += HandleOnCrystalUpdated;
		ClientManager.client.userData.resources.onUpdateXP += HandleOnXPUpdated;

		// Instant updates set the labels and bars straight away, with no count-up animation.
		this.HandleOnGoldUpdated(0, ClientManager.client.userData.resources.gold.GetAmount(), true);
		this.HandleOnCrystalUpdated(0, ClientManager.client.userData.resources.crystal.GetAmount(), true);
		this.HandleOnXPUpdated(0, 0, true);
	}

	void OnDisable()
	{
		crystalButton.inputAction -= HandleinputAction;
		xpInfoButton.inputAction -= HandleinputAction;
		goldButton.inputAction -= HandleinputAction;

		ClientManager.client.userData.resources.gold.onUpdateAmount -= HandleOnGoldUpdated;
		ClientManager.client.userData.resources.crystal.onUpdateAmount -= HandleOnCrystalUpdated;
		ClientManager.client.userData.resources.onUpdateXP -= HandleOnXPUpdated;
	}

	void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
	{
		// Ignores all three buttons while any window is showing.
		Window2 window = WindowManager2.GetInstance().currentWindow;
		if(window != null)
		{
			return;
		}


        if(GlobalAssetManager.GetInstance().hintArrow.targetInput != null && GlobalAssetManager.GetInstance().hintArrow.targetInput != element)
        {
            return;
        }
		if (action == InputElement.InputAction.DOWN)
		{
			if (element == crystalButton)
			{
				if (location == Location.MAP)
				{
					TrackingManager.TrackGAEvent("Map", "Click Crystal");
				}
				WindowManager2.GetInstance().OpenWindowOverlay<MarketMenu>(new MarketMenuParams { source = "Crystal" });
			}
			else if (element == xpInfoButton)
			{
				if (location == Location.MAP)
				{
                    // The profile opens only from the map. In the village an XP press does
                    // nothing.
                    WindowManager2.GetInstance().OpenWindow<MyProfileMenu>(new MyProfileMenuParams());
				}
			}
			else if (element == goldButton)
			{
				WindowManager2.GetInstance().OpenWindowOverlay<FillGoldStorageMenu>();
			}
		}
	}

	void Awake()
	{
		// The icon is created under attackRankHolder with a reset local transform and shown as
		// HALF at the current level. Later XP updates re-initialise it as SHORT.
		attackRank2Icon = ((GameObject)GameObject.Instantiate(attackRank2Prefab, attackRank2Prefab.transform.position, Quaternion.identity)).GetComponent<AttackRank2Icon>();
		attackRank2Icon.gameObject.transform.parent = attackRankHolder;
		attackRank2Icon.gameObject.transform.localPosition = Vector3.zero;
		attackRank2Icon.gameObject.transform.localRotation = Quaternion.identity;
		attackRank2Icon.gameObject.transform.localScale = Vector3.one;
		attackRank2Icon.Init(AttackRank2Icon.Type.HALF, ClientManager.client.userData.resources.xpStatus.currentLevel.id);
	}

	void Update()
	{
		if (isTickingGold)
		{
			// value runs from 0 to 1 over tickLength seconds. Once it passes 1, the gold snaps to
			// the target and the sound and particles stop.
			float value = (Time.time - startTickTime) / tickLength;

			if (value <= 1)
			{
				currentGold = easeOutQuad(startTickGold, targetGold, value);
				UpdateGold();
			}
			else
			{
				currentGold = targetGold;
				UpdateGold();
				collectGoldAnim.Stop();
				isTickingGold = false;
				audio.Stop();
			}
		}
	}

	/// <summary>
	/// Eases from start to end as value goes from 0 to 1. For 1000 to 2000 at value 0.5, the result
	/// is -1000 * 0.5 * -1.5 + 1000 = 1750.
	/// </summary>
	private float easeOutQuad (float start, float end, float value) 
	{
		end -= start;
		return -end * value * (value - 2) + start;
	}

	private void HandleOnGoldUpdated(int oldAmount, int newAmount, bool isInstant)
	{
		startTickGold = oldAmount;
		targetGold = newAmount;

		if (isInstant)
		{
			isTickingGold = false;
			currentGold = targetGold;
			UpdateGold();
		}
		else
		{
			startTickTime = Time.time;
			// Duration grows with the share of storage gained, times 15, clamped to 1 to 3
			// seconds. With a capacity of 10000, gaining 1000 gives 1.5 s and gaining 100 gives
			// 0.15, which rises to 1 s.
			tickLength = ((float)(newAmount - oldAmount) / (float)ClientManager.client.userData.village.GetMaxGoldStorage()) * 15;
			if(tickLength < 1)
            {
                tickLength = 1;
            }
            if(tickLength > 3)
            {
                tickLength = 3;
            }
			isTickingGold = true;
			audio.loop = true;
			audio.volume = 0.6f;
			audio.clip = collectGoldClip;
			audio.Play();
		}
	}

	private void UpdateGold()
	{
		int totalGold = ClientManager.client.userData.village.GetMaxGoldStorage();
		// The bar stays empty when storage is zero and is capped at full when gold exceeds
		// capacity. Its width is 250 units times the fraction.
		float goldPercent = 0;

		if (totalGold > 0)
		{
			goldPercent = currentGold / totalGold;
		}

		if (goldPercent > 1)
		{
			goldPercent = 1;
		}

		goldBar.config.scaleX = 250 * goldPercent;
		goldBar.RegenerateMesh();
		goldAmountLabel.text = Mathf.RoundToInt(currentGold) + "/" + totalGold;
		goldAmountLabel.Commit();
	}

	private void HandleOnCrystalUpdated(int oldAmount, int newAmount, bool isInstant)
	{
		crystalAmountLabel.text = newAmount.ToString();
		crystalAmountLabel.Commit();
	}

	/// <summary>
	/// Ignores its arguments and reads the current XP status. The label shows progress within the
	/// current level, for example 150/400.
	/// </summary>
	private void HandleOnXPUpdated(int oldAmount, int newAmount, bool isInstant)
	{
		XPStatus status = ClientManager.client.userData.resources.xpStatus;
		xpBar.config.scaleX = 250 * status.percent;
		xpBar.RegenerateMesh();

		xpAmountLabel.text = (status.xp - status.currentLevel.xp) + "/" + (status.nextLevel.xp - status.currentLevel.xp);
		xpAmountLabel.Commit();

		levelLabel.text = status.currentLevel.id.ToString();
		attackRank2Icon.Init(AttackRank2Icon.Type.SHORT, ClientManager.client.userData.resources.xpStatus.currentLevel.id);
	}

	public enum Location
	{
		MAP,
		VILLAGE
	}
}
