/*
 * Exposes the player's maxima as properties that read and write straight through to fields of the
 * CharLife and GTAThirdPersonCharacter on the same object. The last instance to wake becomes inst.
 */
using UnityEngine;
using UnityStandardAssets.Characters.ThirdPerson;

/// <summary>
/// On the player (inst): reaches the player's components and its maxima, which act on the player's character.
/// </summary>
public class CharParameters_Kostil : MonoBehaviour
{
    public static CharParameters_Kostil inst;

    private GTAThirdPersonCharacter _character;
    private CharLife _charLife;

    /// <summary>
    /// The components are cached here, so the properties can only be used after Awake.
    /// </summary>
    void Awake()
    {
        inst = this;
        _character = GetComponent<GTAThirdPersonCharacter>();
        _charLife = GetComponent<CharLife>();
    }

    public float Max_health
    {
        // Changing the maximum leaves currentHealth as it is; CharLife copies maxHealth into
        // currentHealth only in its Awake.
        get { return _charLife.maxHealth; }
        set { _charLife.maxHealth = value; }
    }

    public float Max_speed
    {
        get { return _character.m_MoveSpeedMultiplier; }
        set { _character.m_MoveSpeedMultiplier = value; }
    }

    public float Max_stamina
    {
        get { return _character.staminaMaxParam; }
        set { _character.staminaMaxParam = value; }
    }

    public float Max_strangth
    {
        get { return _character.strangthParam; }
        set { _character.strangthParam = value; }
    }
}
