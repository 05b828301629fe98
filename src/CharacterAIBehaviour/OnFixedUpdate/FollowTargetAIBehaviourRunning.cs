namespace CharacterAIBehaviour.OnFixedUpdate
{
	/// <summary>
	/// The AI character runs after its FollowTarget, or to its FollowPoint, and stops near it
	/// </summary>
	public class FollowTargetAIBehaviourRunning : FollowTargetAIBehaviour
	{
		public FollowTargetAIBehaviourRunning(AICharacter character)
			: base(character)
		{
		}

		protected override float Speed
		{
			get { return _characterAI.runSpeed; }
		}
	}
}
