/*
 * Snaps the object onto ground up to 1 unit below at start, then every physics step pushes up
 * whatever sits within 2 units above.
 */
using UnityEngine;

public class FontanForce : MonoBehaviour {

	void Start () {
        RaycastHit hit;
        if (Physics.Raycast(transform.position, Vector3.down, out hit, 1)) {
            transform.position = hit.point;
        }
	}
	
	void FixedUpdate () {
        RaycastHit hit;
        if (Physics.Raycast(transform.position, Vector3.up, out hit, 2)) {
            // Only a Rigidbody on the hit collider's root object is pushed, and the impulse
            // repeats each step while it stays in range.
            if (hit.collider.transform.root.GetComponent<Rigidbody>()) {
                hit.collider.transform.root.GetComponent<Rigidbody>().AddForceAtPosition(Vector3.up * 1000, hit.point, ForceMode.Impulse);
            }
        }
	}
}
