using System.Linq;
using UnityEngine;

/// <summary>
/// A weapon that fires from its fire spot at the point it aims at: a thrown projectile (a copy of its projectile
/// object) when it has one, otherwise a shot that damages the first character it hits.
/// </summary>
public class RangedWeapon : Weapon
{
    [SerializeField]
    private Transform _fireSpot;
    [SerializeField]
    private float _damage = 10f;
    [SerializeField]
    private float _range = 50f;
    [SerializeField]
    private GameObject _projectile;
    [SerializeField]
    private float _projectileSpeed = 15f;

    private Vector3 _aimPoint;

    public Vector3 InverseTransformPointByFireSpot(Vector3 point)
    {
        _aimPoint = point;
        return _fireSpot.InverseTransformPoint(point);
    }

    protected override void Shot()
    {
        Vector3 direction = (_aimPoint - _fireSpot.position).normalized;
        if (_projectile)
        {
            GameObject projectile = Instantiate(_projectile, _fireSpot.position, Quaternion.LookRotation(direction));
            projectile.SetActive(true);
            projectile.GetComponent<MolotovBottle>().owner = transform.root;
            projectile.GetComponent<Rigidbody>().velocity = direction * _projectileSpeed;
            return;
        }

        foreach (RaycastHit hit in Physics.RaycastAll(_fireSpot.position, direction, _range).OrderBy(h => h.distance))
        {
            if (hit.transform.root == transform.root)
                continue;

            CharLife life = hit.transform.root.GetComponent<CharLife>();
            if (life)
                life.TakeDamage(_damage * _strength, transform.root.gameObject, 0);
            break;
        }
    }
}
