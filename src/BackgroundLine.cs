/*
 * Moves this object along z by exactly as much as the target has moved since Start, keeping their
 * starting gap.
 */
using UnityEngine;

public class BackgroundLine : MonoBehaviour
{
    public Transform movevementTarget;
    private float targetStartPosition;
    private float startPosition;

    // Use this for initialization
    void Start()
    {
        startPosition = transform.localPosition.z;
        targetStartPosition = movevementTarget.localPosition.z;
    }

    // Update is called once per frame
    void Update()
    {
        Vector3 localPos = transform.localPosition;
        // Example: own start 5, target start 2, target now at 10 gives 5 + 10 - 2 = 13.
        localPos.z = startPosition + movevementTarget.localPosition.z - targetStartPosition;
        transform.localPosition = localPos;
    }
}
