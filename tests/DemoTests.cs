/*
 * Drives a frame-rate counter, a timed cube spawner and a linear quadtree through the headless
 * engine. The component tests build bare GameObjects and advance engine time by frames or seconds,
 * then read the visible result. The quadtree tests register boxes and read back the flat pair list
 * that collision building produces.
 */
using System.Linq;
using Headless;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class DemoTests : EngineTest
	{
		[Fact]
		public void FpsCounterWritesTheRateOnceASecond()
		{
			var go = new GameObject("fps");
			var counter = go.AddComponent<FpsCounter>();
			counter.text = go.AddComponent<Text>();
			// Thirty frames is under a second at the rate the later regex expects (59 or 60), so
			// nothing is written yet; 61 frames in all crosses one second.
			Engine.Frames(30);
			Assert.Equal("", counter.text.text);
			Engine.Frames(31);
			Assert.Matches("^FPS:(59|60)$", counter.text.text);
			// Clearing the text and running another half second proves the counter writes once per
			// second, not every frame.
			counter.text.text = "";
			Engine.Frames(30);
			Assert.Equal("", counter.text.text);
		}

		[Fact]
		public void CubeSpawnerSpawnsOneCubeEachIntervalAtItsPosition()
		{
			var prefab = new GameObject("Cube");
			var spawner = new GameObject("spawner").AddComponent<CubeSpawner>();
			spawner.transform.position = new Vector3(3, 4, 5);
			spawner.CubePrefab = prefab.transform;
			spawner.Interval = 0.5f;
			// 0.45 s is short of the 0.5 s interval, so there is no clone yet; 0.55 s in all gives
			// exactly one.
			Engine.Seconds(0.45f);
			Assert.Empty(Clones());
			Engine.Seconds(0.1f);
			Assert.Single(Clones());
			Engine.Seconds(4.5f);
			var clones = Clones();
			// 5.05 s in all spans ten intervals; the 9 to 10 range tolerates frame-step rounding
			// at the boundary.
			Assert.InRange(clones.Length, 9, 10);
			Assert.All(clones, c => Assert.Equal(new Vector3(3, 4, 5), c.position));
		}

		/// <summary>
		/// Unity names instantiated copies with a "(Clone)" suffix, so this finds only spawned
		/// cubes, not the prefab itself.
		/// </summary>
		static Transform[] Clones() => Object.FindObjectsOfType<Transform>().Where(t => t.name == "Cube(Clone)").ToArray();

		[Fact]
		public void QuadtreePairsBoxesThatCanTouchAndLeavesOutFarOnes()
		{
			var tree = new CLiner4TreeManager();
			Assert.True(tree.init(3, 0, 0, 80, 80));
			CTreeList Add(float l, float t, float r, float b)
			{
				var node = new CTreeList();
				node.registObjHit(new Client.Framework.Colliders.ColliderBase());
				Assert.True(tree.regist(l, t, r, b, node));
				return node;
			}
			var a = Add(1, 1, 4, 4);
			var b = Add(3, 3, 6, 6);
			var wide = Add(5, 5, 45, 45);
			var far = Add(70, 70, 75, 75);
			// The returned count is the number of entries in m_CheckList, which holds pairs flat
			// as consecutive entries, so n / 2 is the pair count.
			int n = tree.calcAllCollisionList();
			var pairs = Enumerable.Range(0, n / 2).Select(i => (tree.m_CheckList[2 * i], tree.m_CheckList[2 * i + 1])).ToList();
			bool Paired(CTreeList x, CTreeList y) => pairs.Any(p => (p.Item1 == x && p.Item2 == y) || (p.Item1 == y && p.Item2 == x));
			Assert.True(Paired(a, b));
			Assert.True(Paired(a, wide));
			// wide and far do not overlap but are still paired, so pairing follows shared tree
			// cells rather than box overlap.
			Assert.True(Paired(far, wide));
			Assert.False(Paired(a, far));
			Assert.False(Paired(b, far));
		}

		[Fact]
		public void QuadtreeKeepsBoxesInTheirFinestCellsAndWorksWithOneLevel()
		{
			var tree = new CLiner4TreeManager();
			int PairsOf(params (float l, float t, float r, float b)[] boxes)
			{
				foreach (var (l, t, r, b) in boxes)
				{
					var node = new CTreeList();
					node.registObjHit(new Client.Framework.Colliders.ColliderBase());
					Assert.True(tree.regist(l, t, r, b, node));
				}
				return tree.calcAllCollisionList() / 2;
			}
			Assert.True(tree.init(1, 0, 0, 20, 20));
			Assert.Equal(0, PairsOf((1, 1, 2, 2), (15, 15, 16, 16)));
			// The expected single pair relies on init dropping the boxes registered before; at
			// level 0 there is one cell, so both boxes share it.
			Assert.True(tree.init(0, 0, 0, 20, 20));
			Assert.Equal(1, PairsOf((1, 1, 2, 2), (15, 15, 16, 16)));
		}
	}
}
