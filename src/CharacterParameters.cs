/*
 * Stores the player's Strength, Agility and Stamina levels in PlayerPrefs, clamping each write to
 * 0–5 and raising the matching static event after saving. CurrentMaxSpeed is derived from Agility.
 */
using UnityEngine;

public class CharacterParameters : MonoBehaviour {
	
	private static float maxSpeedWithoutAgility = 15f;
	private static float maxSpeedWithAgility = 20f;
	/// <summary>
	/// Agility 5 gives 20 and any lower level gives 15; the value is read from PlayerPrefs on each
	/// access.
	/// </summary>
	public static float CurrentMaxSpeed {
		get {
			float maxSpeed = 0;
			if (Agility >= 5) {
				maxSpeed = maxSpeedWithAgility;
			} else {
				maxSpeed = maxSpeedWithoutAgility;
			}
			return maxSpeed;
		}
	}

	public static int Strength {
		get { 
			// Keys that were never set read as 0.
			return PlayerPrefs.GetInt ("Player_Strength", 0);
		}
		set {
			PlayerPrefs.SetInt ("Player_Strength", Mathf.Clamp (value, 0, 5));

			if (UpdateStrength != null) {
				UpdateStrength ();
			}

		}
	}

	public static int Agility {
		get { 
			return PlayerPrefs.GetInt ("Player_Agility", 0);
		}
		set {
			PlayerPrefs.SetInt ("Player_Agility", Mathf.Clamp (value, 0, 5));

			if (UpdateAgility != null) {
				UpdateAgility ();
			}

		}
	}

	public static int Stamina {
		get { 
			return PlayerPrefs.GetInt ("Player_Stamina", 0);
		}
		set {
			PlayerPrefs.SetInt ("Player_Stamina", Mathf.Clamp (value, 0, 5));

			if (UpdateStamina != null) {
				UpdateStamina ();
			}

		}
	}

	public static event System.Action UpdateStrength;
	public static event System.Action UpdateAgility;
	public static event System.Action UpdateStamina;

}
