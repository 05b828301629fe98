using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The weapons a character holds (noWeapon always) and its bullets for each weapon. Gives the prefab of a held weapon
/// (Resources/Weapons/&lt;id&gt;).
/// </summary>
public class Inventory : MonoBehaviour
{
    [SerializeField]
    private List<Weapon.WeaponID> _weapons = new List<Weapon.WeaponID>();
    [SerializeField]
    private int[] _bullets = new int[System.Enum.GetValues(typeof(Weapon.WeaponID)).Length];

    public bool HasWeapon(Weapon.WeaponID id)
    {
        return id == Weapon.WeaponID.noWeapon || _weapons.Contains(id);
    }

    public void AddWeapon(Weapon.WeaponID id)
    {
        if (!HasWeapon(id))
            _weapons.Add(id);
    }

    public void RemoveWeapon(Weapon.WeaponID id)
    {
        _weapons.Remove(id);
    }

    public Weapon GiveWeapon(Weapon.WeaponID id)
    {
        if (!HasWeapon(id))
            return null;
        return Resources.Load<Weapon>("Weapons/" + id);
    }

    /// <summary>
    /// The held weapon that follows the current one (in WeaponID order, round).
    /// </summary>
    public Weapon NextWeapon(Weapon.WeaponID current)
    {
        Weapon.WeaponID id = current;
        do
        {
            id = (Weapon.WeaponID)(((int)id + 1) % _bullets.Length);
        } while (!HasWeapon(id));
        return GiveWeapon(id);
    }

    public int BulletsCount(Weapon.WeaponID id)
    {
        return _bullets[(int)id];
    }

    public void AddBullets(Weapon.WeaponID id, int count)
    {
        _bullets[(int)id] += count;
    }

    public void RemoveBullets(Weapon.WeaponID id, int count)
    {
        _bullets[(int)id] = Mathf.Max(0, _bullets[(int)id] - count);
    }

    /// <summary>
    /// Takes up to max bullets of the weapon out of the inventory.
    /// </summary>
    public int TakeBullets(Weapon.WeaponID id, int max)
    {
        int taken = Mathf.Min(max, _bullets[(int)id]);
        _bullets[(int)id] -= taken;
        return taken;
    }
}
