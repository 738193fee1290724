/*
 * Login dialog that offers Facebook and Google sign-in through LoginHelper. It marks
 * GameSystem.currentScene as "Login" while open, then sets it to "Songbook" and unloads its own
 * scene when closed.
 */
using QuaroNor;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace QuaroNor.UI
{
	public class DialogLoginScript : Dialog
	{
		public DialogLoginScript()
		{
			// Set in the constructor, so it takes effect when the component is created, before
			// Start runs.
			LoginHelper.showIndicatorBackground = false;
		}

		protected override void Start()
		{
			base.Start();
			GameSystem.currentScene = "Login";
		}

		private void startLogin()
		{
			GameObject.Find("LoginButtons").gameObject.SetActive(false);
		}

		public void signInFacebook()
		{
			LoginHelper.logInFacebook();
		}

		public void signInGoogle()
		{
			LoginHelper.signInGoogle();
		}

		protected override void removeSelf()
		{
			GameSystem.currentScene = "Songbook";
			SceneManager.UnloadSceneAsync("TwistTheBall-PlatformJumper/Scene/DialogLogin");
		}
	}
}
