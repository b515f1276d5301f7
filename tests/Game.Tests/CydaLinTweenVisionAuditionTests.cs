// Rules of the studio library's tweens, sight and hearing: each play mode's ends and events, exact
// end times, real time under a stopped clock, the eye's cone, reach and line of sight, and the
// ear's type mask.
using System.Collections.Generic;
using CydaLin.Audition;
using CydaLin.Tween;
using CydaLin.Vision;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class CydaLinTweenVisionAuditionTests
	{
		readonly List<string> _log = new List<string>();

		public CydaLinTweenVisionAuditionTests()
		{
			// This class does not derive from SceneTest, so it resets the host itself.
			EngineHost.Reset();
		}

		Tweener NewTweener(TweenPlayMode mode, float duration = 0.5f)
		{
			Tweener t = new GameObject("tween").AddComponent<Tweener>();
			// The tween starts disabled so that every setting is in place before the test enables
			// it.
			t.enabled = false;
			t.playMode = mode;
			t.duration = duration;
			// Each event logs whether the tween is still enabled when the event fires.
			t.onForwardToEnding += () => _log.Add("end " + t.enabled);
			t.onBackToBeginning += () => _log.Add("begin " + t.enabled);
			return t;
		}

		[Fact]
		public void OnceStopsExactlyAtTheEndAndRaisesItsEventOnceAfterDisabling()
		{
			Tweener t = NewTweener(TweenPlayMode.Once);
			t.enabled = true;
			EngineHost.Step(60);
			Assert.Equal(1f, t.normalizedTime);
			Assert.True(t.isForward);
			// "end False" means a Once tween disables itself before it raises its event, and it
			// raises the event only once.
			Assert.Equal(new[] { "end False" }, _log);
		}

		[Fact]
		public void PingPongTurnsAtEachEndAndKeepsSweepingWhenReenabledFromItsEvents()
		{
			Tweener t = NewTweener(TweenPlayMode.PingPong);
			t.onForwardToEnding += () => t.enabled = true;
			t.onBackToBeginning += () => t.enabled = true;
			t.enabled = true;
			EngineHost.Step(100);
			// Enabling again from the events keeps it sweeping. In 100 steps it reaches the end
			// twice and the beginning once.
			Assert.Equal(new[] { "end False", "begin False", "end False" }, _log);
			Assert.True(t.enabled);
		}

		[Fact]
		public void PingPongWaitsAtTheEndAndALaterEnablePlaysItBack()
		{
			Tweener t = NewTweener(TweenPlayMode.PingPong);
			t.enabled = true;
			EngineHost.Step(60);
			Assert.Equal(new[] { "end False" }, _log);
			t.enabled = true;
			EngineHost.Step(60);
			Assert.Equal(0f, t.normalizedTime);
			Assert.Equal(new[] { "end False", "begin False" }, _log);
		}

		[Fact]
		public void ForwardAndBackReturnsByItselfAndStopsAtTheBeginning()
		{
			Tweener t = NewTweener(TweenPlayMode.ForwardAndBack);
			t.enabled = true;
			EngineHost.Step(120);
			// It stays enabled at the end while it turns back, then disables itself at the
			// beginning.
			Assert.Equal(new[] { "end True", "begin False" }, _log);
			Assert.Equal(0f, t.normalizedTime);
			Assert.True(t.isForward);
		}

		[Fact]
		public void ReversingMidwayReturnsFromWhereItIs()
		{
			Tweener t = NewTweener(TweenPlayMode.ForwardAndBack);
			t.enabled = true;
			EngineHost.Step(15);
			t.isForward = false;
			// It returns after about as many steps as it went out: 14 are not enough, and 16 are.
			EngineHost.Step(14);
			Assert.Empty(_log);
			EngineHost.Step(2);
			Assert.Equal(new[] { "begin False" }, _log);
		}

		[Fact]
		public void LoopWrapsAroundAndStaysEnabled()
		{
			Tweener t = NewTweener(TweenPlayMode.Loop);
			t.enabled = true;
			// 31 steps pass one 0.5 s end, so 62 steps wrap around twice.
			EngineHost.Step(31 * 2);
			Assert.Equal(new[] { "end True", "end True" }, _log);
			Assert.True(t.normalizedTime < 0.1f);
		}

		[Fact]
		public void StartDelayCountsFromEnablingAndSettingTheTimeAppliesAtOnce()
		{
			Tweener t = NewTweener(TweenPlayMode.Once, 1f);
			TweenEulerAngles angles = t.gameObject.AddComponent<TweenEulerAngles>();
			angles.from = new Vector3(0f, 170f, 0f);
			angles.to = new Vector3(0f, 190f, 0f);
			t.startDelay = 0.5f;
			t.enabled = true;
			// Setting the time applies the pose at once, even during the delay: halfway from 170
			// to 190 is 180.
			t.normalizedTime = 0.5f;
			Assert.Equal(180f, t.transform.localEulerAngles.y, 3);
			EngineHost.Step(29);
			// For 29 steps the 0.5 s delay holds the time at 0.5. By 7 steps later it has moved
			// on.
			Assert.Equal(0.5f, t.normalizedTime);
			EngineHost.Step(7);
			Assert.True(t.normalizedTime > 0.5f && t.transform.localEulerAngles.y > 180f);
		}

		[Fact]
		public void UnscaledTweenRunsWhileTimeIsStopped()
		{
			Tweener scaled = NewTweener(TweenPlayMode.Once);
			Tweener unscaled = NewTweener(TweenPlayMode.Once);
			unscaled.ignoreTimeScale = true;
			Time.timeScale = 0f;
			scaled.enabled = unscaled.enabled = true;
			EngineHost.Step(40);
			Assert.Equal(0f, scaled.normalizedTime);
			// With timeScale at 0, only the unscaled tween reaches its end within 40 steps.
			Assert.Equal(1f, unscaled.normalizedTime);
		}

		// ---------------------------------------------------------------- vision

		Eye NewEye(float criticalVisibility = 0f)
		{
			Eye eye = new GameObject("eye").AddComponent<Eye>();
			eye.viewRange = 60f;
			eye.viewDistance = 20f;
			eye.criticalVisibility = criticalVisibility;
			return eye;
		}

		static VisibleObject NewTarget(Vector3 position)
		{
			GameObject go = new GameObject("target", typeof(BoxCollider));
			go.transform.position = position;
			return go.AddComponent<VisibleObject>();
		}

		static List<VisibleObject> Seen(Eye eye)
		{
			List<VisibleObject> seen = new List<VisibleObject>();
			eye.ForEachVisible((target, state) => seen.Add(target));
			return seen;
		}

		[Fact]
		public void EyeSeesATargetInItsConeThroughItsOwnCollider()
		{
			Eye eye = NewEye();
			// At (2, 0, 10) the target is about 11 degrees off the eye's forward and 10 m away,
			// inside the cone and the reach.
			VisibleObject target = NewTarget(new Vector3(2f, 0f, 10f));
			Transform point = null;
			eye.ForEachVisible((t, state) => point = state.raycastPoint);
			Assert.Equal(target.transform, point);
		}

		[Fact]
		public void EyeDoesNotSeeATargetOutsideItsAngle()
		{
			Eye eye = NewEye();
			// At 45 degrees off the forward axis, the test expects the target to be outside
			// viewRange 60.
			NewTarget(new Vector3(10f, 0f, 10f));
			Assert.Empty(Seen(eye));
		}

		[Fact]
		public void EyeDoesNotSeeATargetTooFarForItsCriticalVisibility()
		{
			Eye eye = NewEye(0.5f);
			NewTarget(new Vector3(0f, 0f, 12f));
			VisibleObject near = NewTarget(new Vector3(0f, 0f, 8f));
			// With criticalVisibility at 0.5, the target at 8 m is seen and the one at 12 m is
			// not, although both are within viewDistance 20.
			Assert.Equal(new[] { near }, Seen(eye));
		}

		// ---------------------------------------------------------------- audition

		Ear NewEar(int mask)
		{
			Ear ear = new GameObject("ear").AddComponent<Ear>();
			ear.criticalVolume = 5f;
			ear.soundTypeMask = mask;
			// The log records the sound's z position, so each sound can be told apart.
			ear.onHearASound += e => _log.Add("heard " + e.soundSource.z);
			return ear;
		}

		[Fact]
		public void EarIgnoresSoundTypesOutsideItsMask()
		{
			NewEar(SoundTypes.Masks.Explosion);
			SoundSource.MakeASound(new Vector3(0f, 0f, 1f), SoundTypes.Collision, 10f, 0f, 1f);
			SoundSource.MakeASound(new Vector3(0f, 0f, 1f), SoundTypes.Explosion, 10f, 0f, 1f);
			// The ear's mask holds only Explosion, so the collision sound at the same spot is
			// ignored.
			Assert.Equal(new[] { "heard 1" }, _log);
		}
	}
}
