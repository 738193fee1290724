using UnityEngine;

namespace QuaroNor.UI
{
    /// <summary>
    /// One language in the settings list.
    /// </summary>
    public class LanguageItem : MonoBehaviour
    {
        public LanguageItemData data;
        // Shown while this is the current language.
        public GameObject selectedMark;

        public void setSelected(bool selected)
        {
            selectedMark.SetActive(selected);
        }
    }
}
