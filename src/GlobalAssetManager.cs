using Client;
using UnityEngine;

/** GlobalAssetManager
 *  This class is a manually managed Singleton that handles instnatiation across scene transitions of:
 *  - All Heroes that can be used
 *  - Hint Arrow
 *  
 *  
 *  It is lazy initialized on the first request of it depending if Application.isPlaying or not.
 */

public class GlobalAssetManager : StaticScript
{
	public Hero3 hero;
	public HintArrow hintArrow;
	public ForestSoldier soldier;
	public ForestArcher archer;
	public ForestMage mage;
	public ForestChampion champion;

	public Material crystalMaterial;
	public Material corruptedCrystalMaterial;
	public Material corruptedHairMaterial;

	public RenderTexture heroRenderTexture;

	public Texture2D soldierCorruptedBodyTexture;
	public Texture2D soldierAttackingBodyTexture;
	public Texture2D soldierDefendingBodyTexture;
	public Texture2D soldierCorruptedShoulderTexture;
	public Texture2D soldierAttackingShoulderTexture;
	public Texture2D soldierDefendingShoulderTexture;
	public Texture2D soldierCorruptedShieldTexture;
	public Texture2D soldierAttackingShieldTexture;
	public Texture2D soldierDefendingShieldTexture;

	public Texture2D archerCorruptedBodyTexture;
	public Texture2D archerAttackingBodyTexture;
	public Texture2D archerDefendingBodyTexture;

	public Texture2D mageCorruptedBodyTexture;
	public Texture2D mageAttackingBodyTexture;
	public Texture2D mageDefendingBodyTexture;

	private static GlobalAssetManager instance;
	public HintSetup currentHintSetup;

	public GameObject debugBall1Prefab;
	public GameObject debugBall2Prefab;

	/// <summary>
	/// Lazily fetched through ResourceScriptManager, passing whether the application is playing;
	/// later calls return the cached instance.
	/// </summary>
	public static GlobalAssetManager GetInstance()
	{
		if (instance == null)
			instance = ResourceScriptManager.GetInstance<GlobalAssetManager>(Application.isPlaying);
		return instance;
	}

	void Awake()
	{
		/** If the application is playing manually create for test purposes. */
		if (instance == null)
		{
			instance = this;
		}
		
		// Base setup must finish before Init instantiates children under this transform.
		base.Awake();
		
		Init();
	}
	
	void Init()
	{
		// Every unit below, including inactive child objects, is moved onto this "Hidden" layer.
		int layer = LayerMask.NameToLayer("Hidden");

		//-----------------------------------------HERO
		GameObject heroHolder = Instantiate(Resources.Load("Prefabs/Hero/Hero3"), Vector3.zero, Quaternion.LookRotation(-Vector3.forward)) as GameObject;
		hero = heroHolder.GetComponentInChildren<Hero3>();
		hero.Init();
		
		//-----------------------------------------HINT ARROW
		GameObject hintArrowHolder = Instantiate(Resources.Load("Prefabs/UI/HintArrow"), Vector3.zero, Quaternion.identity) as GameObject;
		hintArrow = hintArrowHolder.GetComponent<HintArrow>();

		//-----------------------------------------SOLDIER
		GameObject soldierHolder = Instantiate(Resources.Load("Prefabs/Forest/People/ForestSoldier"), Vector3.zero, Quaternion.identity) as GameObject;
		soldier = soldierHolder.GetComponentInChildren<ForestSoldier>();
		// Assumes the unit component sits below the prefab root, so its parent exists; that parent
		// is reattached under this manager. The hero and hint arrow are not reattached.
		soldier.transform.parent.parent = transform;
		soldier.InitForSingleInstance();
		foreach (Transform bit in soldier.GetComponentsInChildren<Transform>(true))
			bit.gameObject.layer = layer;

		//-----------------------------------------ARCHER
		GameObject archerHolder = Instantiate(Resources.Load("Prefabs/Forest/People/ForestArcher"), Vector3.zero, Quaternion.identity) as GameObject;
		archer = archerHolder.GetComponentInChildren<ForestArcher>();
		archer.transform.parent.parent = transform;
		archer.InitForSingleInstance();
		foreach (Transform bit in archer.GetComponentsInChildren<Transform>(true))
			bit.gameObject.layer = layer;

		//-----------------------------------------MAGE
		GameObject mageHolder = Instantiate(Resources.Load("Prefabs/Forest/People/ForestMage"), Vector3.zero, Quaternion.identity) as GameObject;
		mage = mageHolder.GetComponentInChildren<ForestMage>();
		mage.transform.parent.parent = transform;
		mage.InitForSingleInstance();
		foreach (Transform bit in mage.GetComponentsInChildren<Transform>(true))
			bit.gameObject.layer = layer;

		//-----------------------------------------CHAMPION
		GameObject championHolder = Instantiate(Resources.Load("Prefabs/Forest/People/ForestChampion"), Vector3.zero, Quaternion.identity) as GameObject;
		champion = championHolder.GetComponentInChildren<ForestChampion>();
		champion.transform.parent.parent = transform;
		champion.InitForSingleInstance();
		foreach (Transform bit in champion.GetComponentsInChildren<Transform>(true))
			bit.gameObject.layer = layer;
	}
	
	/// <summary>
	/// Same as the full overload with no InputElement.
	/// </summary>
	public void ShowHintArrow(Transform targetTransform, HintArrow.Rotation rotation)
	{
		ShowHintArrow(null, targetTransform, rotation);
	}

	/// <summary>
	/// Clearing the setup means ShowPreviousHintArrow does nothing until another arrow is shown.
	/// </summary>
	public void HideHintArrow()
	{
		currentHintSetup = null;
		hintArrow.HideMe();
	}

	/// <summary>
	/// Replays the last setup given to DoHintArrow, unless HideHintArrow cleared it.
	/// </summary>
	public void ShowPreviousHintArrow()
	{
		if (currentHintSetup!=null) {
			DoHintArrow(currentHintSetup);
		}
	}

	public void ShowHintArrow(HintSetup hintSetup)
	{
		DoHintArrow(hintSetup);
	}
	
	public void ShowHintArrow(InputElement inputElement, Transform targetTransform, HintArrow.Rotation rotation)
	{
		// Rotations not listed below keep this (1,1,1) offset.
		Vector3 offset = Vector3.one;
		// The arrow sits 20 units away, opposite the way it points, and 0.5 nearer on z; for
		// example RIGHT gives (-20, 0, -0.5).
		switch (rotation)
		{
		case HintArrow.Rotation.RIGHT:
			offset = new Vector3(-20, 0, -0.5f);
			break;
		case HintArrow.Rotation.LEFT:
			offset = new Vector3(20, 0, -0.5f);
			break;
		case HintArrow.Rotation.DOWN:
			offset = new Vector3(0, 20, -0.5f);
			break;
		case HintArrow.Rotation.UP:
			offset = new Vector3(0, -20, -0.5f);
			break;
		}
		ShowHintArrow(inputElement,HintArrow.DELAY, targetTransform, rotation, offset, Vector3.zero, Vector3.one);
	}
	/** FULL CONTROL!!! offset is 0,0,0 if you don't want any thing and targetOffset is 0,0,0 if you don't need it and scale is 1,1,1 for 100% */
	//NOTE IMPORTANT - With the new input system in effect you do not have to pass in an InputElement as you can now check the element state with IInput - bool active  
	public HintSetup ShowHintArrow(InputElement inputElement, float delay, Transform targetTransform, HintArrow.Rotation rotation, Vector3 offset, Vector3 targetOffset, Vector3 scale )
	{
		HintSetup hintSetup = new HintSetup{ inputElement = inputElement, delay = delay, targetTransform = targetTransform, rotation = rotation, offset = offset, targetOffset = targetOffset, scale = scale };
		DoHintArrow(hintSetup);
		// Returned so a caller can show the same arrow again through ShowHintArrow(HintSetup).
		return hintSetup;
	}
	
	//Rotation of 0,0,0 is pointing up and to the left
	public void DoHintArrow(HintSetup hintSetup)
	{
		// Stored before starting so ShowPreviousHintArrow can replay it later.
		currentHintSetup = hintSetup;
		// The coroutine runs on this manager, so it stops if this object is disabled or destroyed.
		StartCoroutine(hintArrow.InitCo(hintSetup.inputElement, hintSetup.delay, hintSetup.targetTransform, hintSetup.rotation, hintSetup.offset, hintSetup.targetOffset, hintSetup.scale));
	}


}
