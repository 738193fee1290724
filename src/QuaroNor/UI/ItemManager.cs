using UnityEngine;

namespace QuaroNor.UI {
    /// <summary>
    /// Puts diamond and checkpoint pickups on platforms; it sits on the GameManager object. The
    /// ball collects them (ItemPickup).
    /// </summary>
    public class ItemManager : MonoBehaviour {
        public GameObject diamondPrefab;
        public GameObject checkPointPrefab;

        public void addNewItemDiamond(GameObject platform) {
            addItem(platform, diamondPrefab, ItemPickup.DIAMOND, 0);
        }

        // localZOffset moves the checkpoint along the platform from its centre.
        public void addNewItemCheckPoint(GameObject platform, int noteIndex, float localZOffset) {
            addItem(platform, checkPointPrefab, noteIndex, localZOffset);
        }

        // The item rides on the platform's top, where the ball's centre passes in its lane. The
        // body's z is not used: it may still be flying in.
        void addItem(GameObject platform, GameObject prefab, int noteIndex, float localZOffset) {
            GameManager gameManager = GetComponent<GameManager>();
            Transform body = platform.transform.GetChild(0);
            ItemPickup item = Instantiate(prefab, platform.transform, false).GetComponent<ItemPickup>();
            item.gameManager = gameManager;
            item.noteIndex = noteIndex;
            float height = body.localPosition.y + body.localScale.y / 2 + gameManager.player.getBallSize() / 2;
            item.transform.localPosition = new Vector3(0, height, localZOffset);
        }
    }
}
