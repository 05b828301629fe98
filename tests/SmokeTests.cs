using UnityEngine;
using Xunit;

public class SmokeTests
{
	[Fact]
	public void Level_runs()
	{
		Scene.New();
		var player = Scene.Player(Vector3.zero);
		var npc = Scene.Npc(new Vector3(5, 0, 5));
		var car = Scene.Car(new Vector3(-5, 0, 0));
		EngineLoop.Step(1);
		Assert.Equal(AICharacterState.Neutral, npc.CurrentState);
	}
}
