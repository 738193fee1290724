/*
 * Turns off objects that leave this trigger: background cubes named bgCube always, and for a Cube0
 * that exits on the lower-z side of the destroyer, its whole parent.
 */
using QuaroNor.TwistTheBall;
using UnityEngine;

namespace QuaroNor.TwistTheBall
{
    public class Destroyer : MonoBehaviour
    {
        void OnTriggerExit(Collider other)
        {
            if (other.gameObject.name.Equals("bgCube"))
            {
                other.gameObject.SetActive(false);
            }
            else
            {
                var position = transform.position;
                if (position.z > other.transform.position.z)//collider from destroyer
                {
                    // Any exception here, such as a Cube0 with no parent, is caught and ignored.
                    try
                    {
                        if (other.gameObject.name.Equals("Cube0"))
                        {
                            other.transform.parent.gameObject.SetActive(false);
                        }
                    }
                    catch { }
                }
            }
        }
    }
}
