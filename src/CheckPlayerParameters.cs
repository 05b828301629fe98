/*
 * Applies the static CharacterParameters values to the player's movement and damage settings.
 * Start subscribes to the three update events and then applies the current values once. OnDestroy
 * unsubscribes, so the static events keep no reference to a destroyed object.
 */
using UnityEngine;
using UnityStandardAssets.Characters.ThirdPerson;

public class CheckPlayerParameters: MonoBehaviour
{
	GTAThirdPersonCharacter _playerTPC;
	CharLife _playerCharLife;


	void Awake()
	{
		_playerTPC = GetComponent<GTAThirdPersonCharacter> ();
		_playerCharLife = GetComponent<CharLife> ();
	}

	void Start()
	{
		CharacterParameters.UpdateAgility += CharacterParametersOnUpdateAgility;
		CharacterParameters.UpdateStamina += CharacterParametersOnUpdateStamina;
		CharacterParameters.UpdateStrength += CharacterParametersOnUpdateStrength;
		RestorePlayerParameters();
	}

	void OnDestroy()
	{
		CharacterParameters.UpdateAgility -= CharacterParametersOnUpdateAgility;
		CharacterParameters.UpdateStamina -= CharacterParametersOnUpdateStamina;
		CharacterParameters.UpdateStrength -= CharacterParametersOnUpdateStrength;
	}
	/// <summary>
	/// Подгружает данные из предыдущей сцены
	/// </summary>
	void RestorePlayerParameters()
	{
		CharacterParametersOnUpdateStamina ();
		CharacterParametersOnUpdateAgility ();
		CharacterParametersOnUpdateStrength ();
	}

	void CharacterParametersOnUpdateStrength ()
	{
	}

	void CharacterParametersOnUpdateStamina ()
	{
		// Each Stamina point lowers the multiplier by 0.1, so Stamina 3 gives 1 - 0.3 = 0.7.
		_playerCharLife._damageMultiplier = 1 - 0.1f * CharacterParameters.Stamina;
	}

	/// <summary>
	/// speed += 10%;
	/// </summary>
	void CharacterParametersOnUpdateAgility ()
	{
		// Each Agility point adds 0.1, so Agility 2 gives a multiplier of 1.2.
		_playerTPC.m_MoveSpeedMultiplier = 1 + 0.1f * CharacterParameters.Agility;
		if ( CharacterParameters.Agility >= 5 )
		{
			// This is set only from Agility 5 up, and lower values leave the current fly speed
			// unchanged.
			_playerTPC.m_FlySpeed = 24;
		}
	}
}
