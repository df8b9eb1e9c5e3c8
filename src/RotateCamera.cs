using UnityEngine;

public class RotateCamera : MonoBehaviour {

    public Transform target;

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	    transform.LookAt(target);
        // Orbits the target at 30 degrees per second, a full circle every 12 seconds, while LookAt
        // keeps the camera facing the target.
        transform.RotateAround(target.transform.position, Vector3.up, 30 * Time.deltaTime);
	}
}
