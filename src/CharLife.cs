using UnityEngine;
using UnityStandardAssets.Characters.ThirdPerson;

/// <summary>
/// Health of a character. Damage taken is scaled by the damage multiplier; every hit is told to the character and to
/// NPCEventMaster, and at death NPCEventMaster hears of it and the NPC's AICharacter ends.
/// </summary>
public class CharLife : MonoBehaviour
{
    public float maxHealth = 100f;
    public float currentHealth;
    public float _damageMultiplier = 1f;

    public float CurrentHealth
    {
        get { return currentHealth; }
    }

    void Awake()
    {
        currentHealth = maxHealth;
    }

    public void TakeDamage(float damage, GameObject source, int hitType)
    {
        if (currentHealth <= 0)
            return;

        damage *= _damageMultiplier;
        currentHealth -= damage;
        GetComponent<GTAThirdPersonCharacter>().OnTakeDamage();
        NPCEventMaster.Instance.NPCDamaged(this, source, damage);

        if (currentHealth <= 0)
        {
            NPCEventMaster.Instance.NPCDied(this);
            AICharacter ai = GetComponent<AICharacter>();
            if (ai)
            {
                ai.Stop();
                Destroy(ai);
            }
        }
    }

    // A car that runs into the character hurts it by the speed of the impact.
    void OnCollisionEnter(Collision collision)
    {
        CarLife car = collision.transform.GetComponentInParent<CarLife>();
        float speed = collision.relativeVelocity.magnitude;
        if (car && speed > 0)
            TakeDamage(speed, car.gameObject, 0);
    }
}
