/*
 * Shows the user's star count in a child Text and forces layout rebuilds on itself and, when a
 * HorizontalLayoutGroup is above it, on its parent, so the width follows the new text. Any error
 * during the update is swallowed. updateAllObjects refreshes every active instance.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuaroNor.UI
{
    public class StarUIDirector : MonoBehaviour
    {
        public void updateUI()
        {
            try
            {
                GetComponentInChildren<Text>().text = User.main.stars.ToString();

                LayoutRebuilder.ForceRebuildLayoutImmediate(GetComponent<RectTransform>());

                // GetComponentInParent also finds a group on this object itself, while the rebuild
                // always targets the direct parent.
                if (GetComponentInParent<HorizontalLayoutGroup>() != null)
                {
                    LayoutRebuilder.ForceRebuildLayoutImmediate(transform.parent.GetComponent<RectTransform>());
                }
            }
            catch { }
        }

        void OnEnable()
        {
            updateUI();
        }

        internal static void updateAllObjects()
        {
            foreach (StarUIDirector director in FindObjectsOfType<StarUIDirector>())
            {
                director.updateUI();
            }
        }
    }

}
