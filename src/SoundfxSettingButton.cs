/*
 * Shows a sound setting button as on or off by swapping its icons, showing or hiding its
 * background and switching the title between two colours.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundfxSettingButton : MonoBehaviour {
    public GameObject iconActive;
    public GameObject iconInactive;
    public Text title;
    public GameObject bgActive;

    public void setActive(bool isActive){
        iconActive.SetActive (isActive);
        iconInactive.SetActive (!isActive);
        bgActive.SetActive (isActive);
        if (isActive) {
            title.color = new Color (171f / 255, 240f / 255, 1);
        } else {
            title.color = new Color (116f / 255, 159f / 255, 206f / 255);
        }
    }
}
