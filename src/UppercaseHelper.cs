/*
 * Rewrites the text of a UI Text on the same object into the chosen casing. This happens one frame
 * after Start, whenever Inspector values change, and for every instance through updateAllObjects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Lean.Localization;

public class UppercaseHelper : MonoBehaviour
{
	[SerializeField]
	enum Method
	{
		None,
		FirstLetter,
		FirstLetterFull,
		All
	}
    [SerializeField]
	Method method = Method.None;

    // Use this for initialization

	IEnumerator Start()
	{
		// updateUI runs one frame later, after the other Start methods of that frame.
		yield return null;
		updateUI();
	}

	protected virtual void OnValidate()
	{
        updateUI();

    }

	public void updateUI(){
		

		if(this.gameObject.GetComponent<Text>() != null){
			string text = this.gameObject.GetComponent<Text>().text;
			if(string.IsNullOrEmpty(text)){
				return;
			}
			// FirstLetter turns hELLO wORLD into Hello world, and FirstLetterFull title-cases each
			// word. All upper-cases with the current thread culture rather than the localization
			// culture, and None lower-cases everything.
			switch (method) {
			case Method.FirstLetter:
				this.gameObject.GetComponent<Text> ().text = text.Substring (0, 1).ToUpper (LeanLocalization.CurrentCulture) + text.Substring (1).ToLower (LeanLocalization.CurrentCulture);
                break;
            case Method.FirstLetterFull:
                    this.gameObject.GetComponent<Text> ().text = LeanLocalization.CurrentCulture.TextInfo.ToTitleCase(text);
                    break;
			case Method.All:
				this.gameObject.GetComponent<Text> ().text = text.ToUpper ();
				break;
			case Method.None:
				
				this.gameObject.GetComponent<Text> ().text = text.ToLower (LeanLocalization.CurrentCulture);
				break;
			}
		}
	}

	public static void updateAllObjects(){
		UppercaseHelper[] helperObjects = GameObject.FindObjectsOfType<UppercaseHelper>();
		for (int i = 0; i < helperObjects.Length; i++)
		{
			UppercaseHelper helper = helperObjects[i];
			helper.updateUI();
		}
	}
}
