using UnityEngine;

namespace QuaroNor.UI {
    /// <summary>
    /// Puts diamond and checkpoint pickups on platforms; it sits on the GameManager object.
    /// Placing and collecting them comes with the gameplay issue, so for now no pickup is placed.
    /// </summary>
    public class ItemManager : MonoBehaviour {
        public void addNewItemDiamond(GameObject platform) {
        }

        // localZOffset moves the checkpoint along the platform from its centre.
        public void addNewItemCheckPoint(GameObject platform, int noteIndex, float localZOffset) {
        }
    }
}
