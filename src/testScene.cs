/*
 * Builds test setups for platforms. Start logs the renderer bounds of the scene platform and of a
 * fresh prefab copy, then shows the check point. testPerfectPoint places an inactive combo holder
 * on top of the platform grid and runs its position animation. test lays nine platform copies end
 * to end along z, each tilted by a running total of 45 degree steps.
 */
using UnityEngine;
using QuaroNor.UI;

public class testScene : MonoBehaviour
{

    [SerializeField]
    private GameObject platformPrefab;
    public GameObject platform;
    public GameObject comboHolderPrefab;
    public GameObject perfectPoint;
    public GameObject player;
    public GameObject checkPoint;

    /// <summary>
    /// Tilt steps in units of 45 degrees, read in order with size; both hold nine entries, matching
    /// the loop in test.
    /// </summary>
    private int[] rotation = new int[] { 0, 1, -1, 1, 1, 1, 1, 1, 1 };
    /// <summary>
    /// Length along z of each platform that test builds.
    /// </summary>
    private int[] size = new int[] { 3, 4, 4, 5, 6, 7, 8, 9, 10 };

    // Use this for initialization
    void Start()
    {
        // Renderer bounds are in world space, so the two logs differ if the scene platform is
        // scaled or rotated differently from a fresh copy.
        Bounds platformBounds = platform.transform.GetChild(0).GetChild(0).GetComponent<Renderer>().bounds;

        Debug.LogError(platformBounds.size.x + "," + platformBounds.size.y + "," + platformBounds.size.z);

        var platformCopy = MonoBehaviour.Instantiate(this.platformPrefab);

        Bounds copyBounds = platformCopy.transform.GetChild(0).GetChild(0).GetComponent<Renderer>().bounds;

        Debug.LogError(copyBounds.size.x + "," + copyBounds.size.y + "," + copyBounds.size.z);

        checkPoint.GetComponent<EndlessCheckPoint>().show();
    }

    public void testPerfectPoint()
    {
        Transform comboHolder = Instantiate(comboHolderPrefab, platform.transform, false).transform;
        Transform subGrid = platform.transform.GetChild(0);

        float gridHeight = subGrid.GetChild(0).GetComponent<Renderer>().bounds.size.y;

        // Puts the holder half the grid's height above the sub-grid's local y, plus 0.01, so it
        // sits just above the surface.
        comboHolder.localPosition = new Vector3(0, subGrid.localPosition.y + gridHeight / 2 + 0.01f, 0);
       
        comboHolder.name = "ComboHolder";
        comboHolder.gameObject.SetActive(false);
        platform.GetComponent<AnimationCube>().DoPosition();
    }

    public void testParticle() {
        
    }

    public void test()
    {
        float startZ = -1;
        float startY = 0;
        // i runs from 0 to 8, one platform per entry of size and rotation.
        for (int i = 0; i <= 8; i++) {
            GameObject go = Instantiate(platformPrefab);
            Transform t = go.transform;
            t.SetParent(transform, true);
            go.SetActive(true);

            // Centres each platform on its span. With startZ -1 and size 3, the first sits at z
            // 0.5; the next starts at 2, so its centre is at 4.
            go.transform.position = new Vector3(0, 0, startZ + size[i] / 2f);
            Vector3 sc = go.transform.GetChild(0).localScale;
            sc.z = size[i];
            go.transform.GetChild(0).localScale = sc;

            

            startZ += size[i];

            go.transform.GetChild(0).gameObject.SetActive(true);
            go.transform.GetChild(0).GetChild(2).gameObject.SetActive(false);

            // The tilt accumulates: 0, 45, 0, 45 and 90 degrees for the first five platforms.
            startY += rotation[i] * 45;

            go.transform.eulerAngles = new Vector3(0, 0, startY);
           
        }
    }

	// Update is called once per frame
	void Update () {
		
	}
}
