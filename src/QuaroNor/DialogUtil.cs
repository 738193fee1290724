/*
 * Opens generic dialogs by loading the shared dialog scene additively and configuring its
 * DialogSampleScript with texts and a DialogListener. Each show method returns the listener while
 * the scene is still loading, so callers attach button and dismiss actions through its chained
 * setters. The coroutines run on GameSystem.instance, so the caller need not be a MonoBehaviour.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.SceneManagement;
using QuaroNor.UI;

namespace QuaroNor {
    public class DialogUtil {

        public static DialogListener showDialogConfirm(string title, string description, string confirmButtonText){
            DialogListener listener = new DialogListener();
            GameSystem.instance.StartCoroutine(loadDialogScene(()=>{
                DialogSampleScript[] dialogs = GameObject.FindObjectsOfType<DialogSampleScript>();
                // The array's order is unspecified: the new dialog is the one that no show call
                // has set up yet.
                Array.Find(dialogs, d => d.listener == null).showDialogConfirm(title, description, confirmButtonText, listener);
            }));
            // Actions set on this listener right after the call are stored on the same object that
            // the dialog receives.
            return listener;
        }

        public static DialogListener showDialog2Buttons(string title, string description, string leftButtonText, string rightButtonText){
            DialogListener listener = new DialogListener();
            GameSystem.instance.StartCoroutine(loadDialogScene(()=>{
                DialogSampleScript[] dialogs = GameObject.FindObjectsOfType<DialogSampleScript>();
                // Same selection as in showDialogConfirm: the instance with no listener yet.
                Array.Find(dialogs, d => d.listener == null).showDialog2Buttons(title, description, leftButtonText, rightButtonText, listener);
            }));
            return listener;
        }

		public static DialogListener showDialog3Buttons(string title, string description, string topButtonLabel, string midButtonLabel, string bottomButtonLabel)
		{
			DialogListener listener = new DialogListener();
			GameSystem.instance.StartCoroutine(loadDialogScene(() => {
				DialogSampleScript[] dialogs = GameObject.FindObjectsOfType<DialogSampleScript>();
				Array.Find(dialogs, d => d.listener == null).showDialog3Buttons(title, description, topButtonLabel, midButtonLabel, bottomButtonLabel, listener);
			}));
			return listener;
		}

        private static IEnumerator loadDialogScene(Action callback)
        {
            yield return SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/Dialog", LoadSceneMode.Additive);
            // Runs only after the load completes, so the new DialogSampleScript can be found.
            callback.Invoke();
        }

		// show UNKNOWN ERROR
		public static void showDialogUnknownError()
        {
            Debug.Log("====> DialogUtil.showDialogUnknownError");
			// Title, message and button label are all localized lookups.
			showDialogConfirm(Lean.Localization.LeanLocalization.GetTranslationText("error"), Lean.Localization.LeanLocalization.GetTranslationText("network_error_msg"), Lean.Localization.LeanLocalization.GetTranslationText("ok"));
        }
    }

    /// <summary>
    /// Holds up to three button actions and a dismiss action; each setter returns the listener so
    /// calls chain.
    /// </summary>
    public class DialogListener{
        internal Action button1Action, button2Action, button3Action, onDismissed;
        public DialogListener setOnButton1Click(Action action){
            this.button1Action = action;
            return this;
        }

        public DialogListener setOnButton2Click(Action action){
            this.button2Action = action;
            return this;
        }

		public DialogListener setOnButton3Click(Action action)
		{
			this.button3Action = action;
			return this;
		}

		public DialogListener setOnDismissed(Action onDismissed)
        {
            this.onDismissed = onDismissed;
            return this;
        }
    }
}
