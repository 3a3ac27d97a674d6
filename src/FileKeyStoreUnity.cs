/*
 * Flushes every FileKeyStore's pending writes when the application quits or is paused.
 */
using UnityEngine;

public class FileKeyStoreUnity : StaticScript 
{
	private void OnApplicationQuit()
	{
		FileKeyStore.SaveAll();
    }
    private void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
            FileKeyStore.SaveAll();
    }
}
