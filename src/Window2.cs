/*
 * Base class for stacked UI windows registered with WindowManager2. Open stores the params and
 * layer id and runs ProcessOpen, which must end in OnOpenComplete so that Enable hooks input.
 * ShowWindow depends on the layer id from Open: it puts the window on its own layers and sets its
 * cameras' culling and depth, then animates in to state OPEN. Close unhooks input, fades and
 * shrinks the UI in unscaled time, blanks the cameras, and sets CLOSED. FinaliseDestroy then runs
 * the close callback and destroys the object.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class Window2 : MonoBehaviour
{
	[HideInInspector]
	public WindowState state;
	protected WindowManager2 parentManager;
	[HideInInspector]
	public bool hasStarted;

	private List<GameObject> objs;
	public Camera uiCamera;
	public Camera uiScrollingCamera;
	
	public GameObject mainUI;
	public InputElement background;
	protected GeekSprite backgroundSprite;
	private Window2Params param;
    [HideInInspector]
    public int myLayerId;

	[HideInInspector]
	public List<Camera> auxiliaryCameras = new List<Camera>();
	
	protected GeekSprite[] exitSprites;
	protected GeekSprite9Slice[] exit9SliceSprites;
	protected tk2dTextMesh[] exitTextMeshes;
	protected IconRenderer[] iconRenderers;
	
	/// <summary>
	/// False when there is no background or its alpha starts at 0. In that case the close fade
	/// leaves the background alone.
	/// </summary>
	private bool hasBackground = true;
	protected float animateOutLen = 0.2f;

	protected virtual void Awake()
	{
		if (background!=null)
		{
			backgroundSprite = background.GetComponent<GeekSprite>();
			// A background with zero alpha counts as absent. Any other background is forced to 0.8
			// alpha.
			if (backgroundSprite.config.alpha <= 0.0f)
			{
				hasBackground = false;	
			}
			else
			{
				backgroundSprite.config.alpha = 0.8f;
				backgroundSprite.RegenerateMesh();
			}
		}
		else
		{
			hasBackground = false;	
		}
		
		// Registration happens only if a manager is current when Awake runs. Otherwise
		// parentManager stays null and CloseSelf cannot be used.
		if (WindowManager2.currentManager != null)
		{
			parentManager = WindowManager2.currentManager;
			parentManager.SetWindow(this);
		}
	}
	
	protected virtual void Start()
	{
		hasStarted = true;
	}
	
	protected virtual void Enable()
	{

	}
	
	protected virtual void Disable()
	{
		
	}
	
	/// <summary>
	/// Each camera's CameraInputHandler is switched and its inputs cleared, and a missing camera is
	/// skipped.
	/// </summary>
	protected virtual void SetClickEnabled(bool isEnabled)
	{
		if (uiCamera != null)
		{
			CameraInputHandler inputHandler = uiCamera.GetComponent<CameraInputHandler>();
			inputHandler.isClickEnabled = isEnabled;
			inputHandler.ClearInputs();
		}
		if (uiScrollingCamera != null)
		{
			uiScrollingCamera.GetComponent<CameraInputHandler>().isClickEnabled = isEnabled;
		}
		if (uiScrollingCamera != null)
		{
			uiScrollingCamera.GetComponent<CameraInputHandler>().ClearInputs();
		}
	}
	
	/// <summary>
	/// LoseFocus1 only stops clicks, while LoseFocus2 also deactivates the UI camera. GainFocus
	/// reverses both.
	/// </summary>
	public void LoseFocus1()
	{
		SetClickEnabled(false);
	}
	
	public void LoseFocus2()
	{
		uiCamera.gameObject.SetActive(false);
	}
	
	public virtual void GainFocus()
	{
		if (uiCamera != null)
		{
			uiCamera.gameObject.SetActive(true);
		}
		SetClickEnabled(true);
	}
	
	void OnDestroy()
	{
		Disable();
	}
	
	/// <summary>
	/// Params and layer are stored before ProcessOpen, so overrides and the later ShowWindow can
	/// read them.
	/// </summary>
	public IEnumerator Open(Window2Params parameters, int layerId)
	{
		param = parameters;
		myLayerId = layerId;
		state = WindowState.OPENING;
		yield return StartCoroutine(ProcessOpen(parameters));
	}

	/// <summary>
	/// Overrides must call OnOpenComplete themselves, as this one does, or Enable never runs and
	/// input stays unhooked.
	/// </summary>
	protected virtual IEnumerator ProcessOpen(Window2Params parameters)
	{
		OnOpenComplete();
		yield break;
	}

	public virtual void OnOpenComplete()
	{
		Enable();
	}

	/// <summary>
	/// Get scrolling layer's index
	/// </summary>
	public int GetScrollingLayer()
	{
		// For example, myLayerId 2 gives layer "UIScrolling_2". NameToLayer returns -1 if that
		// layer is not defined.
		return LayerMask.NameToLayer("UIScrolling_"+myLayerId);
	}

	public virtual void ShowWindow()
	{
		AnimateIn(0.15f);
		
		// uiCamera depth is 90 + 2 × id and the scrolling camera is one higher, so id 1 gives 92
		// and 93. Higher ids draw above lower ones, and scrolling content draws over its own
		// window's UI.
		int uiLayer = LayerMask.NameToLayer("UI_"+myLayerId);
		((CameraInputHandler) uiCamera.GetComponentInChildren(typeof(CameraInputHandler))).layerMask = "UI_"+myLayerId;
		
		uiCamera.cullingMask = 1 << uiLayer;
		uiCamera.depth = 90+myLayerId*2;

		int scrollingLayer = GetScrollingLayer();
		if (uiScrollingCamera != null)
		{
			uiScrollingCamera.cullingMask = 1 << scrollingLayer;
			uiScrollingCamera.depth = 91 + myLayerId*2;
			((GlobalCameraInputHandler)uiScrollingCamera.GetComponent(typeof(GlobalCameraInputHandler))).layerMask = "UIScrolling_"+myLayerId;
		}
		
		// Objects already on the scrolling layer keep it, so scrolling content built during
		// ProcessOpen is not pulled onto the UI layer.
		foreach (Transform t in gameObject.GetComponentsInChildren<Transform>(true))
		{
			if(t.gameObject.layer != scrollingLayer)
			{
				t.gameObject.layer = uiLayer;
			}
		}
	}
	
	protected virtual void AnimateIn(float len)
	{
		// Grows mainUI from 90% to full size, then calls OnAnimateInComplete, which sets OPEN.
		iTween.ScaleFrom(
			mainUI,
			iTween.Hash(
				"time", len,
				"scale", Vector3.one * 0.9f,              
				"easetype", iTween.EaseType.easeOutQuart,
            	"oncomplete", "OnAnimateInComplete",
            	"oncompletetarget", gameObject
			)
		);
	}
	protected virtual void OnAnimateInComplete()
	{
		state = WindowState.OPEN;
	}
	
	/// <summary>
	/// Renderers are gathered at close time, so the fade also covers children added after opening.
	/// Both tweens ignore timescale, so they still run when time is scaled to zero.
	/// </summary>
	protected virtual void AnimateOut()
	{
		iconRenderers = GetComponentsInChildren<IconRenderer>();
		exitSprites = GetComponentsInChildren<GeekSprite>();
		exit9SliceSprites = GetComponentsInChildren<GeekSprite9Slice>();
		exitTextMeshes = GetComponentsInChildren<tk2dTextMesh>();
		
		iTween.ScaleTo(mainUI, iTween.Hash(
			"time", animateOutLen,
			"scale", Vector3.one * 0.8f,
			"easetype", iTween.EaseType.easeInQuart,
			"ignoretimescale", true
		));
		
		// Drives OnUpdateBGSprite with a value falling from 1 to 0 over animateOutLen.
		iTween.ValueTo(gameObject, iTween.Hash(
			"time", animateOutLen,
			"from", 1.0f,
			"to", 0.0f,
			"onupdate", "OnUpdateBGSprite",
			"ignoretimescale", true
		));
	}
	
	protected void ClearAnimateOut()
	{
		iconRenderers = new IconRenderer[0];
		exitSprites = new GeekSprite[0];
		exit9SliceSprites = new GeekSprite9Slice[0];
		exitTextMeshes = new tk2dTextMesh[0];
	}
	
	/// <summary>
	/// Creates params if none were supplied, and replaces any earlier callback.
	/// </summary>
	public void SetCloseFunc(Action closeFunc)
	{
		if (param == null)
		{
			param = new Window2Params();
		}
		param.closeFunc = closeFunc;
	}
	
	protected void CloseSelf()
	{
		parentManager.CloseWindow(this);
	}
	
	/// <summary>
	/// Input is unhooked before the animation starts, so a closing window no longer reacts to taps.
	/// </summary>
	public IEnumerator Close()
	{
		state = WindowState.CLOSING;
		
		Disable();
		yield return StartCoroutine(ProcessClose());
	}
	
	/// <summary>
	/// The wait uses real seconds to match the unscaled tweens. Culling masks of 0 then hide
	/// everything before the state becomes CLOSED.
	/// </summary>
	protected virtual IEnumerator ProcessClose()
	{		
		yield return null;
		AnimateOut();
		
		yield return null;
		
		if (GlobalAssetManager.GetInstance().hintArrow.transform.IsChildOf(transform))
		{
			GlobalAssetManager.GetInstance().HideHintArrow();
		}

		yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(animateOutLen));

		// Emptying these arrays keeps any later OnUpdateBGSprite call from touching the sprites.
		exitSprites = new GeekSprite[0];
		exit9SliceSprites = new GeekSprite9Slice[0];
		exitTextMeshes = new tk2dTextMesh[0];

		yield return null;
		
		uiCamera.cullingMask = 0;
		if (uiScrollingCamera != null)
		{
			uiScrollingCamera.cullingMask = 0;
		}
				
		OnCloseComplete();
		yield break;
	}
	
	private void OnUpdateBGSprite(float val)
	{
		foreach ( IconRenderer iconRenderer in iconRenderers)
        {
			if (iconRenderer != null)
			{
				// Uses sharedMaterial, so every renderer sharing that material fades too.
				iconRenderer.renderer.sharedMaterial.SetFloat("_Alpha", val);
			}
		}
		
		foreach ( GeekSprite sp in exitSprites )
        {
			// The background is skipped here because it fades separately at the end of this
			// method.
			if (sp != backgroundSprite)
			{
				if (sp.meshRenderer == null)
				{
					Debug.Log("sp.name:"+sp.name);
				}
				sp.config.alpha = val;
				sp.RegenerateMesh();
			}
		}
        
        foreach ( GeekSprite9Slice sp in exit9SliceSprites )
        {
			sp.Rescale();
		}
		
		foreach ( tk2dTextMesh tm in exitTextMeshes )
		{
			Color c = tm.color;
			// Text fades faster than sprites. val 1 gives 1, val 0.5 gives 0.25, and alpha reaches
			// 0 at val 1/3.
			c.a = val - (1-val)/2.0f;
			tm.color = c;
			tm.Commit();
		}
		
		if (hasBackground)
		{
			// Scales the background from 0.6117647 down to 0, so val 0.5 gives about 0.306.
			backgroundSprite.config.alpha = val * 0.6117647f;
			backgroundSprite.RegenerateMesh();
		}
	}
	
	protected void ClearClosingAnims()
	{
		Array.Clear(exitSprites,0,exitSprites.Length);
		Array.Clear(iconRenderers,0,iconRenderers.Length);
		Array.Clear(exitTextMeshes,0,exitTextMeshes.Length);
	}
	
	public void OnCloseComplete()
	{
		state = WindowState.CLOSED;
	}
	
	/// <summary>
	/// The callback runs before the object is destroyed.
	/// </summary>
	public virtual void FinaliseDestroy()
	{
		if (param != null && param.closeFunc != null)
		{
			param.closeFunc();
		}
		if(gameObject != null)
		{
			Destroy(gameObject);
		}
	}
}
