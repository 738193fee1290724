/*
 * Cuts a UI Text down to at most numChars characters, then rebuilds the parent layout so its
 * neighbours adjust. updateAllObjects applies this to every TextShrinkDirector in the scene.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class TextShrinkDirector : MonoBehaviour {
    public int numChars;
    public Text textObject;

    public static void updateAllObjects()
    {
        foreach (TextShrinkDirector tsd in FindObjectsOfType<TextShrinkDirector>())
        {
            tsd.shrink ();
        }
    }

    public void shrink()
    {
        // A numChars of 0 or less leaves the text untouched.
        if (numChars > 0)
        {
            var str = textObject.text;
            // Min keeps Substring in range when the text is already shorter than numChars.
            textObject.text = str.Substring(0, Mathf.Min(numChars, str.Length));
            try 
            {
                if (GetComponentInParent<HorizontalLayoutGroup>() != null)
                {
                    LayoutRebuilder.ForceRebuildLayoutImmediate (transform.parent.GetComponent<RectTransform> ());
                }
            } 
            catch { }
        }
    }

    /// <summary>
    /// Unity calls Reset when the component is added in the editor, which fills textObject from the
    /// required Text.
    /// </summary>
    void Reset()
    {
        textObject = GetComponent<Text> ();
    }
}
