/*
 * On start, gives the player a molotov weapon plus the configured number of molotov rounds, ten by
 * default.
 */
using UnityEngine;

public class TakeMolotovInQuest : MonoBehaviour
{
    [SerializeField] private int _molotovForQuest = 10;

	void Start () 
    {
        CharParameters_Kostil.inst.GetComponent<Inventory>().AddWeapon(Weapon.WeaponID.molotov);
        CharParameters_Kostil.inst.GetComponent<Inventory>().AddBullets(Weapon.WeaponID.molotov, _molotovForQuest);
    }
}
