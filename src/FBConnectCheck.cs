/*
 * Hides its own GameObject once the player is logged in to Facebook. If they are already logged in
 * at Start it hides at once; otherwise it waits for the connection event.
 */
using UnityEngine;

namespace cymerel {
public class FBConnectCheck : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()

        {
            if (FacebookManager.IsLoggedIn)
            {
                gameObject.SetActive(false);
            }
            else
            {
                // The handler is added only in this branch; removing it in OnDestroy is still
                // harmless when it was never added.
                Singleton<FacebookManager>.Instance.OnFacebookConnected += FacebookManager_Instance_onFacebookConnected;
            }

        }

        void OnDestroy()
        {
            Singleton<FacebookManager>.Instance.OnFacebookConnected -= FacebookManager_Instance_onFacebookConnected;
        }

        void FacebookManager_Instance_onFacebookConnected(bool success)
        {
            // A failed connection leaves the object visible, and a success only hides it if the
            // manager now reports a login.
            if (success)
            {
                gameObject.SetActive(!FacebookManager.IsLoggedIn);
            }
        }
    
}
}
