/*
 * Keeps an AI character still: it clears FollowPoint once when created and feeds the character a
 * zero move on every physics step.
 */
using UnityEngine;

namespace CharacterAIBehaviour.OnFixedUpdate
{
	/// <summary>
	/// The AI character stands still
	/// </summary>
	public class NothingBehaviour : AIBehaviour
	{
		public NothingBehaviour(AICharacter character)
			: base(character)
		{
			_characterAI.FollowPoint = Vector3.zero;
		}

		public override void OnFixedUpdate()
		{
			_characterController.Move(Vector3.zero, false, false);
		}
	}
}
