// Rules of the studio library that the game's jobs rest on: state machine hook order, state time,
// the stacked UI states, saved data files and the effect pools.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using CydaLin;
using CydaLin.FSM;
using UnityEngine;
using Xunit;
using static Game.Tests.TestHost;
using Z;

namespace Game.Tests
{
	public class CydaLinCoreTests : SceneTest
	{
		/// <summary>
		/// Machines and pages all write to this one log, so it records the order of calls across
		/// objects.
		/// </summary>
		readonly List<string> _log = new List<string>();

		// ---------------------------------------------------------------- state machine

		class Machine : BaseStateMachine
		{
			public List<string> log;

			protected override void OnStateChanged(IState prevState, IState currentState)
			{
				log.Add("changed");
			}
		}

		Machine NewMachine()
		{
			Machine m = new GameObject("machine").AddComponent<Machine>();
			m.log = _log;
			return m;
		}

		SerializableState NewState(string name, Machine m)
		{
			SerializableState s = new SerializableState();
			s.onEnter += () => _log.Add(name + ".enter");
			// The exit hook records what the machine holds at exit time: "itself", "null" or
			// "next". This shows whether the new state is stored before the old state exits.
			s.onExit += () => _log.Add(name + ".exit sees " + (m.currentState == s ? "itself" : m.currentState == null ? "null" : "next"));
			s.onUpdate += dt => _log.Add(name + ".update " + dt);
			return s;
		}

		[Fact]
		public void SettingAState_StoresItFirst_ThenExitsOld_EntersNew_ThenReportsTheChange()
		{
			Machine m = NewMachine();
			SerializableState a = NewState("a", m), b = NewState("b", m);
			m.currentState = a;
			_log.Clear();

			m.currentState = b;

			Assert.Equal(new[] { "a.exit sees next", "b.enter", "changed" }, _log);
		}

		[Fact]
		public void StateTime_GrowsWithOnUpdate_AndRestartsOnEveryChange()
		{
			Machine m = NewMachine();
			SerializableState a = NewState("a", m);
			m.currentState = a;
			m.OnUpdate(0.25f);
			m.OnUpdate(0.5f);
			Assert.Equal(0.75f, m.currentStateTime);

			// Setting the same state again counts as a change, so the time restarts from 0.75 to
			// 0.
			m.currentState = a;

			Assert.Equal(0f, m.currentStateTime);
			Assert.Contains("a.update 0.5", _log);
		}

		[Fact]
		public void SettingNull_ExitsTheOldState_WhoseExitAlreadySeesNull_AndUpdatesDoNothing()
		{
			Machine m = NewMachine();
			m.currentState = NewState("a", m);
			_log.Clear();

			m.currentState = null;
			m.OnUpdate(1f);

			// After the null state there is no update entry, so OnUpdate with no state logs
			// nothing.
			Assert.Equal(new[] { "a.exit sees null", "changed" }, _log);
		}

		// ---------------------------------------------------------------- stack state machine

		class Page : BaseStackState
		{
			public List<string> log;
			public override void OnPush() { log.Add(name + ".push"); }
			public override void OnEnter() { log.Add(name + ".enter"); }
			public override void OnExit() { log.Add(name + ".exit"); }
			public override void OnPop() { log.Add(name + ".pop"); }
		}

		Page NewPage(string name)
		{
			Page s = new GameObject(name).AddComponent<Page>();
			s.log = _log;
			return s;
		}

		[Fact]
		public void Push_ExitsTheTop_ThenPushesAndEntersTheNewState()
		{
			BaseStackStateMachine m = new GameObject("ui").AddComponent<BaseStackStateMachine>();
			Page a = NewPage("a"), b = NewPage("b");

			m.PushState(a);
			m.PushState(b);

			// Only the state on top gets exit. The one below is not popped.
			Assert.Equal(new[] { "a.push", "a.enter", "a.exit", "b.push", "b.enter" }, _log);
			Assert.Same(b, m.currentState);
		}

		[Fact]
		public void Pop_ExitsAndPopsTheTop_ThenEntersTheOneBelow()
		{
			BaseStackStateMachine m = new GameObject("ui").AddComponent<BaseStackStateMachine>();
			Page a = NewPage("a"), b = NewPage("b");
			m.PushState(a);
			m.PushState(b);
			_log.Clear();

			m.PopState();

			Assert.Equal(new[] { "b.exit", "b.pop", "a.enter" }, _log);
			Assert.Same(a, m.currentState);
		}

		[Fact]
		public void PopAll_ExitsTheTop_ThenPopsEachFromTheTopDown_EnteringNone()
		{
			BaseStackStateMachine m = new GameObject("ui").AddComponent<BaseStackStateMachine>();
			m.PushState(NewPage("a"));
			m.PushState(NewPage("b"));
			m.PushState(NewPage("c"));
			_log.Clear();

			m.PopAllStates();

			// Only the top state exits. The rest are just popped, from the top down, and nothing
			// is entered.
			Assert.Equal(new[] { "c.exit", "c.pop", "b.pop", "a.pop" }, _log);
			Assert.Null(m.currentState);
		}

		[Fact]
		public void StackStateTime_RestartsWhenTheTopChanges()
		{
			BaseStackStateMachine m = new GameObject("ui").AddComponent<BaseStackStateMachine>();
			m.PushState(NewPage("a"));
			m.OnUpdate(0.5f);
			Assert.Equal(0.5f, m.currentStateTime);

			m.PushState(NewPage("b"));

			Assert.Equal(0f, m.currentStateTime);
		}

		// ---------------------------------------------------------------- data files

		string SavePath => Application.persistentDataPath + "/SavedGame";

		[Fact]
		public void WrittenData_ReadsBackIntoAnotherInstance()
		{
			GameData saved = new GameData(SavePath);
			saved.checkPointIndex = 7;
			// Writing 7 and then 3 leaves the index at 3, while maxCheckPointIndex keeps the
			// highest value, 7.
			saved.checkPointIndex = 3;
			saved.deathCount = 12;
			saved.totalTime = 98.5;
			saved.WriteAsync();
			// Draining here lets the write finish before a second instance reads the same file.
			Drain();

			GameData loaded = new GameData(SavePath);
			loaded.ReadAsync();
			Drain();

			Assert.Equal((3, 7, 12u, 98.5), (loaded.checkPointIndex, loaded.maxCheckPointIndex, loaded.deathCount, loaded.totalTime));
		}

		[Fact]
		public void TaskCount_FallsOnlyAsUpdateDeliversResults_OnTheCallingThread()
		{
			int doneThread = -1;
			GameData data = new GameData(SavePath);
			data.WriteAsync(() => doneThread = Environment.CurrentManagedThreadId);
			data.ReadAsync();
			// The sleep gives the background work time to finish. Even so, the count stays at 2
			// and the callback waits until Drain delivers it on this thread.
			Thread.Sleep(100);

			Assert.Equal(2, DataFile.unfinishedTaskCount);
			Assert.Equal(-1, doneThread);
			Drain();
			Assert.Equal(Environment.CurrentManagedThreadId, doneThread);
		}

		// ---------------------------------------------------------------- pool

		class Probe : MonoBehaviour
		{
			/// <summary>
			/// Each OnDisable is counted, so the test can see a reused copy being switched off
			/// before it is handed out again.
			/// </summary>
			public int disables;
			void OnDisable() { disables++; }
		}

		GameObjectPool NewPool(int capacity)
		{
			GameObject prefab = new GameObject("effect");
			// The prefab is inactive itself, and the copies taken out are active.
			prefab.SetActive(false);
			prefab.AddComponent<Probe>();
			GameObjectPool pool = new GameObject("pool").AddComponent<GameObjectPool>();
			pool.prefab = prefab;
			pool.capacity = capacity;
			return pool;
		}

		[Fact]
		public void TakeOut_AtCapacity_ReusesTheOldestCopy_RestartingIt()
		{
			GameObjectPool pool = NewPool(2);
			GameObject first = pool.TakeOut(), second = pool.TakeOut();
			Assert.True(first.activeSelf && second.activeSelf && first != second);

			GameObject third = pool.TakeOut();

			Assert.Same(first, third);
			Assert.True(third.activeSelf);
			// With a capacity of 2, the third take reuses the first copy. It is disabled once and
			// then enabled again.
			Assert.Equal(1, third.GetComponent<Probe>().disables);
		}

		[Fact]
		public void Recycle_DeactivatesTheCopy_AndTheNextTakeOutHandsItBack()
		{
			GameObjectPool pool = NewPool(4);
			GameObject first = pool.TakeOut();

			// Recycle is static and needs only the copy itself.
			GameObjectPool.Recycle(first);
			Assert.False(first.activeSelf);

			Assert.Same(first, pool.TakeOut());
			Assert.True(first.activeSelf);
		}
	}
}
