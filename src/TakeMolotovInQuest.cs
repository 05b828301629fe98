using UnityEngine;

public class TakeMolotovInQuest : MonoBehaviour
{
    [SerializeField] private int _molotovForQuest = 10;

	void Start () 
    {
        CharParameters_Kostil.inst.GetComponent<CharInventory>().AddWeapon(Weapon.WeaponID.molotov);
        CharParameters_Kostil.inst.GetComponent<CharInventory>().AddBullets(Weapon.WeaponID.molotov, 10);
    }
}
