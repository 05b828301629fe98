/*
 * Pins the object's local position and rotation, captured at Start, by reapplying them every
 * physics step.
 */
using UnityEngine;

public class ForcedSetLocalPosition : MonoBehaviour {

    Quaternion rot;
    Vector3 pos = Vector3.zero;

	void Start () {
        // A captured position of exactly zero counts as unset, so it is captured again on the next
        // disable.
        if (pos == Vector3.zero) {
            pos = transform.localPosition;
            rot = transform.localRotation;
        }
    }

    private void OnDisable()
    {
        Start();
    }

    void FixedUpdate () {
        transform.localPosition = pos;
        transform.localRotation = rot;
    }
}
