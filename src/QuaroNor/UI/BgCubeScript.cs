using UnityEngine;

namespace QuaroNor.UI
{
    public class BgCubeScript : MonoBehaviour
    {

        private float deltaSpeed;

        // Use this for initialization
        void Start()
        {
            // Each cube gets its own factor between 1.5 and 2.5, so cubes drift at different
            // speeds.
            deltaSpeed = UnityEngine.Random.Range(1.5f, 2.5f);
        }

        // Update is called once per frame
        void Update()
        {
            if (gameObject.activeSelf)
            {
                transform.Translate(-Vector3.forward * GameManager.bgCubeSpeed * deltaSpeed * Time.deltaTime);
            }
        }
    }
}
