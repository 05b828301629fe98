/*
 * Each test builds a fresh level and reads hits through NPCEventMaster's damage event and weapon
 * moves through the player's Inventory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The rules under melee and weapons: the combo bonus, weapon switching and kicking with a gun in hand.
public class CombatTests
{
	[Theory]
	[InlineData(4, 28)]
	[InlineData(3, 13)]
	public void Player_hits_get_the_strength_bonus_and_every_5th_combo_hit_doubles_at_strength_4(int strength, int fifth)
	{
		Scene.New();
		CharacterParameters.Strength = strength;
		var player = Scene.Player(Vector3.zero);
		var npc = Scene.Npc(Vector3.forward);
		var damages = new List<int>();
		NPCEventMaster.Instance.OnNPCDamaged += (life, source, damage) => damages.Add((int)Math.Round(damage));
		// Six hits 0.1 s apart at an NPC 1 m ahead. Each deals 10 + Strength, except the fifth,
		// which is doubled to 28 at Strength 4 and stays 13 at Strength 3.
		for (int i = 0; i < 6; i++)
		{
			EngineLoop.Step(0.1f);
			player.MeleeAttack(1, npc.transform);
			player.SendMessage("MakeUdar");
		}
		Assert.Equal(Enumerable.Repeat(10 + strength, 4).Append(fifth).Append(10 + strength), damages);
	}

	[Fact]
	public void Switching_weapons_hands_bullets_back_skips_unheld_ones_and_a_gun_in_hand_kicks()
	{
		Scene.New();
		var player = Scene.Player(Vector3.zero);
		var inventory = player.GetComponent<Inventory>();
		inventory.AddWeapon(Weapon.WeaponID.pistol);
		inventory.AddBullets(Weapon.WeaponID.pistol, 15);
		EngineLoop.Step(0.1f);
		// Taking the pistol loads 12 of the 15 bullets, and asking for an unheld molotov keeps the
		// pistol. With the gun in hand, a melee attack kicks instead; switching on to no weapon
		// puts the 12 bullets back, for 15 again.
		player.TakeWeapon(Weapon.WeaponID.pistol);
		Assert.Equal(12, player.currentWeapon.WeaponAmmo);
		Assert.Equal(3, inventory.BulletsCount(Weapon.WeaponID.pistol));
		player.TakeWeapon(Weapon.WeaponID.molotov);
		Assert.Equal(Weapon.WeaponID.pistol, player.currentWeapon.weaponID);
		player.MeleeAttack();
		Assert.False(player.M_Animator.GetBool("Attack"));
		Assert.True(player.M_Animator.GetBool("KickingLeftLeg") || player.M_Animator.GetBool("KickingRightLeg"));
		Assert.Equal(Weapon.WeaponID.noWeapon, player.GetNextWeaponType().weaponID);
		player.NextWeapon();
		Assert.Equal(15, inventory.BulletsCount(Weapon.WeaponID.pistol));
	}
}
