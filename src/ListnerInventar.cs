using UnityEngine;
using UnityStandardAssets.Characters.ThirdPerson;

public class ListnerInventar : MonoBehaviour {

	private Inventory _characterInventory;

	private bool ak;

	private bool pist;

	private bool knife;

	private bool rpg;

	private bool shotg;

	private void Start() {

		FindPlayer ();

		if (_characterInventory == null) {
			return;
		}

		ak = _characterInventory.HasWeapon (Weapon.WeaponID.automatic);

		pist = _characterInventory.HasWeapon (Weapon.WeaponID.pistol);

		knife = _characterInventory.HasWeapon (Weapon.WeaponID.knife);

		rpg = _characterInventory.HasWeapon (Weapon.WeaponID.rocketgun);

		shotg = _characterInventory.HasWeapon (Weapon.WeaponID.shotgun);

		AchievementsManager.AddGold (100);
	}

	private void Update(){

		if (_characterInventory == null) {
			Start ();
			return;
		}



		if (ak != _characterInventory.HasWeapon (Weapon.WeaponID.automatic) ||
		    pist != _characterInventory.HasWeapon (Weapon.WeaponID.pistol) ||
		    knife != _characterInventory.HasWeapon (Weapon.WeaponID.knife) ||
		    rpg != _characterInventory.HasWeapon (Weapon.WeaponID.rocketgun) ||
		    shotg != _characterInventory.HasWeapon (Weapon.WeaponID.shotgun)) {

			FindObjectOfType<BaseQuest> ().Completed (true);

		}


	}

	void FindPlayer()
	{
		GameObject player = GameObject.FindGameObjectWithTag ("Player");

		if (player != null) {
			_characterInventory = player.GetComponent<Inventory> ();
		}
	}
}
