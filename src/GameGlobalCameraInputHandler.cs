/// <summary>
/// Registers with GlobalCameraManager while enabled, unregisters when disabled; LateUpdate is
/// overridden to do nothing.
/// </summary>
public class GameGlobalCameraInputHandler : GlobalCameraInputHandler
{
	protected void OnEnable()
	{
		GlobalCameraManager.AddCamera(this);
		base.Awake();
	}

	protected void OnDisable()
	{
		GlobalCameraManager.RemoveCamera(this);
		base.OnDestroy();
	}

	protected override void LateUpdate()
	{
	}
}
