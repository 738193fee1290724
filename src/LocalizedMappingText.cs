/*
 * Shows a localized phrase on the attached Text, optionally filling its {0}-style placeholders
 * from values, and enlarges the font by deltaSize while the current language is "RU". Awake
 * records the authored font size and text first. UpdateTranslation, updateValues, updatePhraseName
 * and the static updateAllObjects all end in formatLocalizedText, which rewrites the text and size
 * and then refreshes an UppercaseHelper and the parent layout.
 */
using System;
using Lean.Localization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[ExecuteInEditMode]
[DisallowMultipleComponent]
[RequireComponent(typeof(Text))]

public class LocalizedMappingText : LeanLocalizedBehaviour
{
    [Tooltip("If PhraseName couldn't be found, this text will be used")]
    public string FallbackText;

    public int deltaSize;
    /// <summary>
    /// Font size captured in Awake; every format starts from it, so switching away from "RU"
    /// removes the deltaSize increase instead of stacking it.
    /// </summary>
    private int orginalSize;

    public String[] values;

    public void formatLocalizedText()
    {
        // A phrase with no translation text leaves the Text untouched, so the fallback set by
        // UpdateTranslation stays visible.
        if (LeanLocalization.GetTranslationText(PhraseName) != null)
        {
            if (LeanLocalization.CurrentLanguage.Equals("RU"))
            {
                GetComponent<Text>().fontSize = orginalSize + deltaSize;
            }
            else
            {
                GetComponent<Text>().fontSize = orginalSize;
            }

            if (values.Length > 0)
            {
                Text textComp = GetComponent<Text>();
                String item = LeanLocalization.GetTranslationText(PhraseName);

                Debug.Log("====> LocalizedMappingText====" + item + "====");

                // With Chinese current, these exact English phrases (left untranslated) are
                // swapped for fixed Chinese text before formatting.
                bool chinese = LeanLocalization.CurrentLanguage.Equals("ZH");
                if (chinese && item.Equals("You need {0} additional diamonds"))
                {
                    item = "你还需要{0}钻石才可以购买";
                }
                if (chinese && item.Equals("Get {0} stars to unlock"))
                {
                    item = "你还需要{0}星星才能解锁";
                }
                if (chinese && item.Equals("Get {0} stars to unlock this song"))
                {
                    item = "获得{0}星星解锁此歌曲";
                }
                if (chinese && item.Equals("You got {0} diamonds"))
                {
                    item = "你获得了{0}颗钻石";
                }
                // values is the params array of string.Format: "Get {0} stars to unlock" with
                // values {"5"} gives "Get 5 stars to unlock".
                textComp.text = string.Format(item, values);
            }
            else
            {
                string item = LeanLocalization.GetTranslationText(PhraseName);
                GetComponent<Text>().text = item;
            }

            formatAlignment();
        }
    }

    public void updateValues(String[] values)
    {
        this.values = values;

        formatLocalizedText();
    }

    public void updatePhraseName(String phraseName)
    {
        PhraseName = phraseName;
        formatLocalizedText();
    }

    protected virtual void Awake()
    {
        orginalSize = GetComponent<Text>().fontSize;
        // Without a configured fallback, the text authored on the Text component serves as one.
        if (string.IsNullOrEmpty(FallbackText))
        {
            FallbackText = GetComponent<Text>().text;
        }
    }

    public override void UpdateTranslation(LeanTranslation translation)
    {
        var text = GetComponent<Text>();

        if (translation != null)
        {
            text.text = translation.Text;
        }
        else
        {
            text.text = FallbackText;
        }

        // Runs after the assignment above, so a found phrase replaces that text with the formatted
        // one and sets the font size.
        formatLocalizedText();
    }

    void formatAlignment()
    {
        if (gameObject.GetComponent<UppercaseHelper>() != null)
        {
            gameObject.GetComponent<UppercaseHelper>().updateUI();
        }

        // When a HorizontalLayoutGroup is on this object or an ancestor, the direct parent's
        // RectTransform is rebuilt at once so sizes follow the new text; any exception from the
        // rebuild is ignored.
        if (gameObject.GetComponentInParent<HorizontalLayoutGroup>() != null)
        {
            try
            {
                LayoutRebuilder.ForceRebuildLayoutImmediate (transform.parent.GetComponent<RectTransform> ());
            }
            catch
            {

            }
        }
    }

    public static void updateAllObjects()
    {
        // Only active components are found, so inactive ones keep their old text until they next
        // update.
        LocalizedMappingText[] coms = FindObjectsOfType<LocalizedMappingText>();

        foreach (var com in coms)
        {
            com.UpdateTranslation(LeanLocalization.GetTranslation(com.PhraseName));
        }
    }
}
