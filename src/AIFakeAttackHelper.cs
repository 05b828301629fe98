/*
 * Caches the sibling AICharacter in Awake, then in Start orders one fake attack at the
 * Inspector-assigned target.
 */
using UnityEngine;

[RequireComponent(typeof(AICharacter))]
public class AIFakeAttackHelper : MonoBehaviour 
{

	private AICharacter _aiCharacter;
	
	[SerializeField] private Transform _attackTarget;
	// Use this for initialization
	void Awake () 
	{
		_aiCharacter = GetComponent<AICharacter>();
	}

	void Start()
	{
		_aiCharacter.FakeAttack( _attackTarget );
	}
}
