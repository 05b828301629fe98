/*
 * Completes the parent quest the first time a molotov bottle hits this object. It removes the
 * molotov weapon and its ammo from the player's inventory, then destroys this object 10 seconds
 * later.
 */
using UnityEngine;

public class MolotovDetect : MonoBehaviour
{
    private BaseQuest _baseQuest;
    private bool _questComplete;

    void Start()
    {
        _baseQuest = GetComponentInParent<BaseQuest>();
    }

    void OnCollisionEnter(Collision others)
    {
        if ((others.collider.GetComponent<MolotovBottle>() != null) && (!_questComplete))
        {
            // This flag stops further collisions during the 10-second delay from completing the
            // quest again.
            _questComplete = true;
            transform.SetParent(null);
            CharParameters_Kostil.inst.GetComponent<Inventory>().RemoveWeapon(Weapon.WeaponID.molotov);
            CharParameters_Kostil.inst.GetComponent<Inventory>().RemoveBullets(Weapon.WeaponID.molotov, 999999);
            _baseQuest.Completed(true);
            Destroy(gameObject, 10f);
        }
    }
}
