using UnityEngine;
using UnityEngine.UI;

public class ProgressBarPiece : MonoBehaviour
{
    public Image barActive;
    public Image barInActive;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void setActiveState(bool isActive)
    {
        // Exactly one of the two images is visible at a time; both must be assigned.
        barActive.gameObject.SetActive(isActive);
        barInActive.gameObject.SetActive(!isActive);
    }
}
