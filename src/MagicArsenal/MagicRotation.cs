/*
 * Spins its object every frame at a constant rate per axis, in either local or world space.
 */
using UnityEngine;

namespace MagicArsenal
{
    public class MagicRotation : MonoBehaviour
    {
        public enum spaceEnum { Local, World }

        public spaceEnum rotateSpace;
        [Header("Rotate axises by degrees per second")]
        public Vector3 rotateVector = Vector3.zero;

        void Update()
        {
            // The rate is scaled by frame time, so a rotateVector of (0, 90, 0) turns 90 degrees
            // per second about Y.
            if (rotateSpace == spaceEnum.Local) { transform.Rotate(rotateVector * Time.deltaTime); }
            if (rotateSpace == spaceEnum.World) { transform.Rotate(rotateVector * Time.deltaTime, Space.World); }
        }
    }
}
