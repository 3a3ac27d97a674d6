/*
 * Lazily created scene-switch coordinator that persists across loads. LoadScene records the target
 * scene and its freezer requests, resets time scale and camp-raid flags, tears down hint and hero
 * state, processes user save storage and opens the Loading scene. GoToNextScene, given an
 * ILoadingScene, clears the scene-manager singletons, unloads unused assets and additively loads
 * the queued scene; OnNextSceneLoaded later starts that loading scene's Unload coroutine.
 */
using Client;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SceneLoader : StaticScript
{
    public string queueScene = string.Empty;
    public List<FreezerRequest> requestQueue = new List<FreezerRequest>();

    ILoadingScene loadingScene;

    GUIStyle customGuiStyle;

    string debugText = string.Empty;

    static SceneLoader instance;

    public static SceneLoader GetInstance()
    {
        // The first call builds a GameObject kept across scene loads, so the queued scene and
        // requests survive the switch to Loading.
        if (instance == null)
        {
            GameObject go = new GameObject();
            go.name = "SceneLoader";
            instance = go.AddComponent<SceneLoader>();

            DontDestroyOnLoad(go);
        }

        return instance;
    }

    void Start()
    {
        customGuiStyle = new GUIStyle();
        customGuiStyle.fontSize = 8;
        customGuiStyle.normal.textColor = Color.gray;
    }

    public void LoadScene(string scene)
    {
        LoadScene(scene, new List<FreezerRequest>());
    }

    public void LoadScene(string scene, List<FreezerRequest> requestQueue)
    {
        Time.timeScale = 1; // to unpause in case
        GameSceneSettings.canCheckCampRaids = false;

        // shouldCheckServerCampRaid is false only when going to Game outside camp-raid mode; any
        // other scene sets it true.
        if (scene == "Game" && GameSceneSettings.mode != GameMode.CAMP_RAID)
        {
            GameSceneSettings.shouldCheckServerCampRaid = false;
        }
        else
        {
            GameSceneSettings.shouldCheckServerCampRaid = true;
        }

        GameSceneSettings.isDoingCampRaid = (scene == "Game" && GameSceneSettings.mode == GameMode.CAMP_RAID);

        queueScene = scene;
        // The caller's list is kept by reference, not copied.
        this.requestQueue = requestQueue;

        GlobalAssetManager.GetInstance().HideHintArrow();
        GlobalAssetManager.GetInstance().hero.UnInit();
        GlobalSoundManager.instance.ToggleGlobalListener(true);

        ClientManager.ToggleNoConnection(false);

        ClientManager.client.userData.ProcessSaveStorage();

        Application.LoadLevel("Loading");
    }

    public IEnumerator GoToNextScene(ILoadingScene loadingScene)
    {
        this.loadingScene = loadingScene;

        // WaitForSeconds uses scaled time, which LoadScene reset to 1, so this waits about 0.05 s.
        yield return new WaitForSeconds(0.05f);

        GameSceneManager.instance = null;
        VillageSceneManager.instance = null;

        Resources.UnloadUnusedAssets();

        AsyncOperation async = Application.LoadLevelAdditiveAsync(queueScene);

        // Yielding the AsyncOperation already waits for completion, so the loop below falls
        // through once isDone is true.
        yield return async;

        while (!async.isDone)
        {
            yield return null;
        }

        // Camp-raid checks, disabled in LoadScene, are re-enabled only after the queued scene
        // finishes loading.
        GameSceneSettings.canCheckCampRaids = true;
    }

    public void OnNextSceneLoaded()
    {
        // Does nothing until GoToNextScene has stored a loading scene.
        if (loadingScene == null)
        { 
            return; 
        }

        StartCoroutine(loadingScene.Unload());
    }

    public void SetDebug(string txt)
    {
        debugText = txt;
    }
}
