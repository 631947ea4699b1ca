/*
 * Drives DOTween animations on a headless engine by advancing simulated time with Engine.Seconds
 * and checking transforms and callbacks at chosen moments. Each test builds its objects, lets the
 * clock run, then compares positions, scales and rotations against values worked out from the
 * tween durations. Near allows small float drift where exact equality would fail.
 */
using DG.Tweening;
using Headless;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class TweenTests : EngineTest
	{
		static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.05f)
		{
			// Passes when the two points lie within tolerance of each other in world distance,
			// 0.05 units by default.
			Assert.True(Vector3.Distance(expected, actual) <= tolerance, "expected " + expected + ", was " + actual);
		}

		[Fact]
		public void BasicsMovesBothCubesByTheirOffsetAndBackInAYoyo()
		{
			var b = new GameObject("basics").AddComponent<Basics>();
			b.cubeA = new GameObject("a").transform;
			b.cubeB = new GameObject("b").transform;
			b.cubeA.position = new Vector3(1, 0, 0);
			b.cubeB.position = new Vector3(0, 0, 3);
			// After one second both cubes have moved by the same offset, (-2, 2, 0); the next
			// second brings them back to where they started.
			Engine.Seconds(1);
			Near(new Vector3(-1, 2, 0), b.cubeA.position);
			Near(new Vector3(-2, 2, 3), b.cubeB.position);
			Engine.Seconds(1);
			Near(new Vector3(1, 0, 0), b.cubeA.position);
			Near(new Vector3(0, 0, 3), b.cubeB.position);
			// Half a second into the next leg, the check expects a point three quarters of the way
			// from (1,0,0) to (-1,2,0), so the motion does not follow a straight line in time.
			Engine.Seconds(0.5f);
			Near(new Vector3(-0.5f, 1.5f, 0), b.cubeA.position);
		}

		[Fact]
		public void SequencesRisesTurnsPressesAndSlidesThenYoyosFourLoops()
		{
			var s = new GameObject("sequences").AddComponent<Sequences>();
			var target = s.target = new GameObject("target").transform;
			void At(float x, float y, float scaleY, float turn)
			{
				Near(new Vector3(x, y, 0), target.position);
				Near(new Vector3(1, scaleY, 1), target.localScale);
				Assert.True(target.rotation == Quaternion.Euler(0, turn, 0), "rotation " + target.eulerAngles);
			}
			// The checks fit 2-second legs: out to x 4 with scale Y 0.2 by 2s, back to the start
			// by 4s, out again by 6s and home by 8s.
			Engine.Seconds(1);
			At(3, 2, 1, 135);
			Engine.Seconds(1);
			At(4, 2, 0.2f, 135);
			Engine.Seconds(1);
			At(3, 2, 1, 135);
			Engine.Seconds(1);
			At(0, 0, 1, 0);
			Engine.Seconds(2);
			At(4, 2, 0.2f, 135);
			Engine.Seconds(2);
			At(0, 0, 1, 0);
			// At 10 seconds the target is still at the start, so the loops have ended rather than
			// repeating forever.
			Engine.Seconds(2);
			At(0, 0, 1, 0);
		}

		[Fact]
		public void SequenceCallbackComesAfterItsTweensEachLoopAndShakesEndOnTheStart()
		{
			var star = new GameObject("star").transform;
			var shaken = new GameObject("camera").transform;
			shaken.position = new Vector3(1, 2, 3);
			int calls = 0;
			bool shakeDone = false;
			var scaleAtCall = Vector3.zero;
			// One loop lasts 0.7 + 0.25 + 0.25 = 1.2s, so the callback fires at 1.2s and again at
			// 2.4s, and the sequence ends there.
			DOTween.Sequence()
				.AppendInterval(0.7f)
				.Append(star.DOScale(new Vector3(3, 3, 3), 0.25f))
				.Append(star.DOScale(Vector3.one, 0.25f))
				.AppendCallback(() => { calls++; scaleAtCall = star.localScale; })
				.SetLoops(loops: 2, loopType: LoopType.Restart);
			shaken.DOShakePosition(0.25f, new Vector3(0, 0.2f, 0), 3, 90).OnComplete(() => shakeDone = true);
			Engine.Seconds(0.1f);
			Assert.NotEqual(new Vector3(1, 2, 3), shaken.position);
			// By 0.3s the 0.25s shake has completed and left the camera exactly at (1,2,3).
			Engine.Seconds(0.2f);
			Assert.True(shakeDone);
			Assert.Equal(new Vector3(1, 2, 3), shaken.position);
			// The total is now 0.95s, the end of the scale-up, so the scale is 3 and the callback
			// has not yet run.
			Engine.Seconds(0.65f);
			Near(new Vector3(3, 3, 3), star.localScale);
			Assert.Equal(0, calls);
			Engine.Seconds(0.3f);
			Assert.Equal(1, calls);
			Assert.Equal(Vector3.one, scaleAtCall);
			// The clock is now at 2.25s, still short of the second callback at 2.4s.
			Engine.Seconds(1);
			Assert.Equal(1, calls);
			Engine.Seconds(0.3f);
			Assert.Equal(2, calls);
			Engine.Seconds(1);
			Assert.Equal(2, calls);
		}

		[Fact]
		public void DestroyingTheTargetKillsItsTween()
		{
			var go = new GameObject("stamp");
			bool done = false;
			go.transform.DOScale(Vector3.one * 2, 1).OnComplete(() => done = true);
			Engine.Seconds(0.5f);
			// The object is destroyed halfway through the 1-second tween, and OnComplete must not
			// run afterwards.
			Object.Destroy(go);
			Engine.Seconds(1);
			Assert.False(done);
		}
	}
}
