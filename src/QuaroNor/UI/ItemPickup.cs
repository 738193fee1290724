using UnityEngine;

namespace QuaroNor.UI {
    /// <summary>
    /// A diamond or checkpoint on a platform, placed by ItemManager. The ball ("Sphere") collects
    /// it by touching its trigger.
    /// </summary>
    public class ItemPickup : MonoBehaviour {
        internal const int DIAMOND = -1;

        internal GameManager gameManager;
        // The checkpoint's note, or DIAMOND.
        internal int noteIndex = DIAMOND;

        void OnTriggerEnter(Collider other) {
            if (!other.gameObject.name.Equals("Sphere")) {
                return;
            }
            gameObject.SetActive(false);
            if (noteIndex == DIAMOND) {
                gameManager.onGetItemDimond();
            } else {
                gameManager.onGetCheckPointItem(noteIndex);
            }
        }

        // Platforms are pooled: an item is gone once its platform is hidden (or it is collected),
        // so a reused platform carries only the items placed on it again.
        void OnDisable() {
            Destroy(gameObject);
        }
    }
}
