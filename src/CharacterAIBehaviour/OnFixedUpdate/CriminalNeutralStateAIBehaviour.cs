using UnityEngine;

namespace CharacterAIBehaviour.OnFixedUpdate
{
	/// <summary>
	/// An Enemy-fraction AI character walks like a pedestrian and attacks the player who comes within its vision radius
	/// </summary>
	public class CriminalNeutralStateAIBehaviour : WalkingOnSideWalkAIBehaviour
	{
		public CriminalNeutralStateAIBehaviour(AICharacter character)
			: base(character)
		{
		}

		public override void OnFixedUpdate()
		{
			base.OnFixedUpdate();

			FightningController player = FightningController.Instance;
			if (player && Vector3.Distance(player.transform.position, _transform.position) < _characterAI.visionRadius)
			{
				_characterAI.Attack(player.transform);
			}
		}
	}
}
