/*
 * Base component that fetches its IxveroItem by the name field from the settings' tracking list,
 * at Start and on every settings update. It calls OnGotValidDefinition whenever a match is found.
 */
using UnityEngine;

public abstract class IxveRoBehaviour : MonoBehaviour {
	
	public IxveroItem definition;

	[HideInInspector]
	public bool useJSON = true;
	[HideInInspector]
	public string name = string.Empty;

	private void Awake()
	{
		if(useJSON)
		{
			definition = new IxveroItem();
		}
	}

	private void Start()
	{
		OnSettingsUpdated();
	}

	protected virtual void OnEnable()
	{
		GameSettings.gameSettingsUpdated += OnSettingsUpdated;
	}
	
	protected virtual void OnDisable()
	{
		GameSettings.gameSettingsUpdated -= OnSettingsUpdated;
	}

	protected virtual void OnGotValidDefinition()
	{

	}

	private void OnSettingsUpdated()
	{
		// With useJSON off, the inspector definition is used unchanged and the hook always fires.
		if(!useJSON)
		{
			OnGotValidDefinition();
			return;	
		}

		definition = new IxveroItem();
		
		if(GameSettings.instance.definition.GetIxveroItem(ref this.definition, name))
		{
			OnGotValidDefinition();
		}
	}
}
