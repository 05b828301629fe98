/*
 * Watches the Player-tagged object's Inventory and completes the scene's BaseQuest once ownership
 * of any of five weapon types changes. Start records which weapons are held and adds 100 gold.
 * While no inventory has been found, Update calls Start again each frame, so the snapshot and the
 * gold grant happen on the first frame the player and its Inventory are both found.
 */
using UnityEngine;
using UnityStandardAssets.Characters.ThirdPerson;

public class ListnerInventar : MonoBehaviour {

	private Inventory _characterInventory;

	private bool hasAutomatic;

	private bool hasPistol;

	private bool hasKnife;

	private bool hasRocketgun;

	private bool hasShotgun;

	private void Start() {

		FindPlayer ();

		// Returning before the snapshot and the gold grant keeps them from running until an
		// inventory exists.
		if (_characterInventory == null) {
			return;
		}

		hasAutomatic = _characterInventory.HasWeapon (Weapon.WeaponID.automatic);

		hasPistol = _characterInventory.HasWeapon (Weapon.WeaponID.pistol);

		hasKnife = _characterInventory.HasWeapon (Weapon.WeaponID.knife);

		hasRocketgun = _characterInventory.HasWeapon (Weapon.WeaponID.rocketgun);

		hasShotgun = _characterInventory.HasWeapon (Weapon.WeaponID.shotgun);

		AchievementsManager.AddGold (100);
	}

	private void Update(){

		if (_characterInventory == null) {
			Start ();
			return;
		}



		// Either gaining or losing any of the five weapons counts. The quest is then completed
		// again on every later frame, because the stored flags are not refreshed.
		if (hasAutomatic != _characterInventory.HasWeapon (Weapon.WeaponID.automatic) ||
		    hasPistol != _characterInventory.HasWeapon (Weapon.WeaponID.pistol) ||
		    hasKnife != _characterInventory.HasWeapon (Weapon.WeaponID.knife) ||
		    hasRocketgun != _characterInventory.HasWeapon (Weapon.WeaponID.rocketgun) ||
		    hasShotgun != _characterInventory.HasWeapon (Weapon.WeaponID.shotgun)) {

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
