using UnityEngine;
using UnityEngine.AI;
using UnityStandardAssets.Characters.ThirdPerson;

namespace CharacterAIBehaviour.OnFixedUpdate
{
	/// <summary>
	/// Base of the NPC behaviours: AICharacter calls OnFixedUpdate of its current behaviour every physics step,
	/// the behaviour sets FollowPoint / CurrentSpeed / states and AICharacter moves the character
	/// </summary>
	public abstract class AIBehaviour
	{
		protected AICharacter _characterAI;

		protected Transform _transform;

		protected GTAThirdPersonCharacter _characterController;

		public AIBehaviour(AICharacter character)
		{
			_characterAI = character;
			_transform = character.transform;
			_characterController = character.TPC;
		}

		public abstract void OnFixedUpdate();

		/// <summary>
		/// A random point on the navmesh within radius of the character, Vector3.zero (stand still) when there is none
		/// </summary>
		protected Vector3 GetRandomWayPoint(float radius, int areaMask)
		{
			NavMeshHit hit;
			if (NavMesh.SamplePosition(_transform.position + Random.insideUnitSphere * radius, out hit, radius, areaMask))
			{
				return hit.position;
			}
			return Vector3.zero;
		}
	}
}
