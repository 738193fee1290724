/*
 * Moves the object along a circle in its parent's XZ plane.
 */
using UnityEngine;

public class MoveAround : MonoBehaviour {

    public float radius ;
    public int rotateBySecond ;

    float angle;
    
	void Start () {
		
	}
	
	void Update () {
        angle += Time.deltaTime * rotateBySecond;
        Debug.Log("angle=" + angle);
        // At angle 90 and radius 2, this gives (0, 0, 2).
        transform.localPosition = new Vector3(radius * Mathf.Cos(angle * Mathf.Deg2Rad), 0, radius * Mathf.Sin(angle*Mathf.Deg2Rad) );
    }
}
