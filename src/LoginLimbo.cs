/*
 * Routes to the Map scene once the client is logged in: at once if already logged in, otherwise
 * after opening the register window and waiting for the login event.
 */
using System.Collections;
using UnityEngine;
using Client;

public class LoginLimbo : MonoBehaviour {

    void Start () {
        SceneLoader.GetInstance().OnNextSceneLoaded();

        if(ClientManager.client.isLoggedIn) {
            GoToGame();
        } else {
            ClientManager.client.OnLogin += this.HandleOnLogin;
            WindowManager2.GetInstance(WindowManagerType.CORE).OpenWindow<RegisterMenu>();
        }
    }

    void HandleOnLogin () {
        // Unsubscribes on the first login so later login events don't trigger another Map load.
        ClientManager.client.OnLogin -= this.HandleOnLogin;
        GoToGame();
    }

    void GoToGame () {
        SceneLoader.GetInstance().LoadScene("Map");
    }

    public IEnumerator Unload() {
        GameObject.Destroy(this.gameObject);
        yield break;
    }
}
