/*
 * Handles the login button. On iOS it sets the indicator flag and starts Facebook login directly;
 * elsewhere it loads the login dialog scene additively over the current scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace QuaroNor.UI {
    public class ItemLogin : MonoBehaviour {
        public void onClickButtonLogin() {
            SoundManager.playSoundOnClick();
            if(Application.platform == RuntimePlatform.IPhonePlayer) {
                LoginHelper.showIndicatorBackground = true;
                LoginHelper.logInFacebook();
            }
            else {
                SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/DialogLogin", LoadSceneMode.Additive);
            }
        }
    }
}
