using UnityEngine;

/// <summary>
/// A weapon prefab held in the character's hand. While attacking it fires a shot every shot interval, one round of
/// ammo each, telling the holder to spend stamina; out of ammo it asks the holder to reload.
/// </summary>
public class Weapon : MonoBehaviour
{
    public enum WeaponID
    {
        noWeapon, knife, baseBallWood, baseBallRed, baseBallMetalic, molotov, pistol, shotgun, automatic, rocketgun,
        fireBall1, fireBall2, fireBall3, fireBall4, fireBall5
    }

    public WeaponID weaponID;
    public int WeaponAmmo;
    public int maxWeaponAmmo;
    public bool reloading;
    public float reloadingTime = 1f;
    public float staminaConsuming;
    [SerializeField]
    private float _shotInterval = 0.5f;

    protected float _strength = 1f;
    private bool _attacking;
    private float _shotTimer;

    public event System.Action OnReloading;
    public event System.Action OnStaminaConsuming;

    public void StartAttack(float strength)
    {
        _attacking = true;
        _strength = strength;
    }

    public void StopAttack()
    {
        _attacking = false;
    }

    public void ManualUpdate(float deltaTime)
    {
        _shotTimer -= deltaTime;
        if (!_attacking || reloading || _shotTimer > 0)
            return;

        if (WeaponAmmo <= 0)
        {
            if (OnReloading != null)
                OnReloading();
            return;
        }

        _shotTimer = _shotInterval;
        WeaponAmmo--;
        Shot();
        if (OnStaminaConsuming != null)
            OnStaminaConsuming();
    }

    protected virtual void Shot()
    {
    }
}
