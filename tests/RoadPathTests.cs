/*
 * Checks the edge points and random targets of StaticDrivingByRoadsPathBuilder, and the cubes
 * TestNavMesh draws from its path, on the road set up by Road.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Builder = StaticDrivingByRoadsPathBuilder;

// A straight road along z, x from -6 to 6, with no ground collider: cars keep to its right side (x = 2).
public class RoadPathTests
{
	static void Road()
	{
		EngineLoop.Reset();
		// A centre at z 50 and a length of 200 give a road from z -50 to 150.
		EngineLoop.AddNavMeshArea(new Vector3(0, 0, 50), new Vector3(12, 0, 200));
	}

	// Points every 15 m moved to the right side and optimised, drawn as cubes, redrawn every 3 s.
	[Fact]
	public void TestNavMesh_draws_the_road_path_on_the_right_side()
	{
		Road();
		var drawer = Scene.Build("TestNavMesh", Vector3.zero, typeof(TestNavMesh)).GetComponent<TestNavMesh>();
		drawer._car = new GameObject("Car").transform;
		drawer._targetPos = new GameObject("Target").transform;
		drawer._targetPos.position = new Vector3(0, 0, 100);
		EngineLoop.Step(0.02f);
		// Toward z 100, the cubes stand at z 0, 60, 90 and 100, all at x 2. After the target moves
		// to z 40 and the 3 s redraw, they stand at 0, 30 and 40.
		Assert.Equal(new[] { 0f, 60, 90, 100 }, Cubes(drawer).Select(p => p.z));
		Assert.All(Cubes(drawer), p => Assert.Equal(2, p.x, 3));
		drawer._targetPos.position = new Vector3(0, 0, 40);
		EngineLoop.Step(3);
		Assert.Equal(new[] { 0f, 30, 40 }, Cubes(drawer).Select(p => p.z));
	}

	static Vector3[] Cubes(TestNavMesh drawer)
	{
		return Enumerable.Range(0, drawer.transform.childCount).Select(i => drawer.transform.GetChild(i).position).ToArray();
	}

	[Fact]
	public void Road_edge_points_refused_when_blocked_or_covered_and_random_targets()
	{
		Road();
		Assert.True(Builder.GetPointOnNavMeshEdge(new Vector3(1, 0, 40), 5, out var position, out var normal));
		// From (1, 0, 40) within 5 m, the nearest edge is at x 6, with its normal pointing back
		// into the road; a point 14 m outside the road finds none.
		Assert.Equal((new Vector3(6, 0, 40), Vector3.left), (position, normal));
		Assert.False(Builder.GetPointOnNavMeshEdge(new Vector3(20, 0, 40), 5, out position, out normal));
		var block = new GameObject("Blocked").transform;
		block.position = new Vector3(6, 0, 40);
		Builder.AreasBlockedForSpawn.Add(block);
		bool blocked = Builder.GetPointOnNavMeshEdge(new Vector3(1, 0, 40), 5, out position, out normal);
		Builder.AreasBlockedForSpawn.Remove(block);
		Assert.False(blocked);
		// An edge point covered by a cube above it is refused, as is one inside an area listed in
		// AreasBlockedForSpawn.
		GameObject.CreatePrimitive(PrimitiveType.Cube).transform.position = new Vector3(6, 5, 40);
		Assert.False(Builder.GetPointOnNavMeshEdge(new Vector3(1, 0, 40), 5, out position, out normal));
		var target = Builder.GetRandomTargetPosition(new Vector3(0, 0, 40), Vector3.forward);
		// The random target lies at the road's far end, z 150; after Reset there is no navmesh,
		// and the result is zero.
		Assert.Equal((0, 150), (target.x, target.z));
		EngineLoop.Reset();
		Assert.Equal(Vector3.zero, Builder.GetRandomTargetPosition(Vector3.zero, Vector3.zero));
	}
}
