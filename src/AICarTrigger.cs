/*
 * Each physics step tests a sphere of the given radius, centred five units ahead of this object,
 * for colliders on the mask layers and stores the result in Detect; the gizmo draws the same
 * sphere.
 */
using UnityEngine;

public class AICarTrigger : MonoBehaviour
{
	private bool _detect;

	public LayerMask mask;

	[SerializeField]
	[Range(0f, 100f)]
	public float stoppingChance;

	[SerializeField]
	public float radius = 3f;

	public bool Detect
	{
		get
		{
			return _detect;
		}
		set
		{
			_detect = value;
		}
	}

	private void FixedUpdate()
	{
		_detect = Check();
	}

	private void OnDrawGizmos()
	{
		Gizmos.color = Color.green;
		Gizmos.DrawWireSphere(base.transform.position + base.transform.forward * 5f, radius);
	}

	private bool Check()
	{
		Collider[] colliders = Physics.OverlapSphere(base.transform.position + base.transform.forward * 5f, radius, mask.value);
		if (colliders.Length > 0)
		{
			return true;
		}
		return false;
	}
}
