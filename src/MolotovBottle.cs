using UnityEngine;

/// <summary>
/// A thrown molotov: it breaks on what it hits (not its thrower), burning a character it hits.
/// </summary>
public class MolotovBottle : MonoBehaviour
{
    public Transform owner;
    [SerializeField]
    private float _damage = 30f;

    void Start()
    {
        Destroy(gameObject, 10f);
    }

    void OnCollisionEnter(Collision collision)
    {
        if (collision.transform.root == owner)
            return;

        CharLife life = collision.transform.root.GetComponent<CharLife>();
        if (life)
            life.TakeDamage(_damage, owner.gameObject, 0);
        Destroy(gameObject);
    }
}
