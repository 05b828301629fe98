// Stand-in for the Realistic Car Controller asset-store package: RCC_Camera, RCC_CarControllerV3 and RCC_AICarController.
using System.Collections;
using UnityEngine;

public class RCC_Camera : MonoBehaviour
{
	public Transform playerCar;
}

public class RCC_CarControllerV3 : MonoBehaviour
{
	public bool canControl = true;
	public bool engineRunning;

	public IEnumerator StartEngine()
	{
		yield return new WaitForSeconds(1);
		engineRunning = true;
	}
}

// Drives its car's Rigidbody straight toward the target at maximumSpeed km/h; stops within nextWaypointPassRadius.
public class RCC_AICarController : MonoBehaviour
{
	public bool limitSpeed;
	public float maximumSpeed = 100, nextWaypointPassRadius = 5, sideRayLength = 3, tightRayLength = 5, wideRayLength = 5;
	Transform _target;

	public void SetTarget(Transform target) => _target = target;

	void FixedUpdate()
	{
		if (!_target) return;
		var rb = GetComponent<Rigidbody>();
		var d = _target.position - transform.position;
		d.y = 0;
		if (d.magnitude <= nextWaypointPassRadius) { rb.velocity = Vector3.zero; return; }
		transform.rotation = Quaternion.LookRotation(d);
		rb.velocity = d.normalized * (maximumSpeed / 3.6f);
	}
}
