using UnityEngine;

public class FontanForce : MonoBehaviour {

	void Start () {
        RaycastHit rh;
        if (Physics.Raycast(transform.position, Vector3.down, out rh, 1)) {
            transform.position = rh.point;
        }
	}
	
	void FixedUpdate () {
        RaycastHit rh;
        if (Physics.Raycast(transform.position, Vector3.up, out rh, 2)) {
            if (rh.collider.transform.root.GetComponent<Rigidbody>()) {
                rh.collider.transform.root.GetComponent<Rigidbody>().AddForceAtPosition(Vector3.up * 1000, rh.point, ForceMode.Impulse);
            }
        }
	}
}
