/*
 * Times one cutscene at a time. StartCutscene raises onCutsceneStarted and enters a state ticked
 * in FixedUpdate with scaled time; the state ends after the _cutsceneTime entry indexed by the
 * cutscene's value and raises onCutsceneFinished. Skipping stops the state, then raises skipped
 * and then finished.
 */
using UnityEngine;
using CydaLin.FSM;


namespace Z
{
	public class CutsceneManager : BaseStateMachine
	{
		[SerializeField] float[] _cutsceneTime;

		Cutscene _currentCutscene;
		SerializableState _cutsceneState = new SerializableState();

		public static event System.Action<Cutscene> onCutsceneStarted;
		public static event System.Action<Cutscene> onCutsceneFinished;
		public static event System.Action<Cutscene> onCutSceneSkipped;

		void Awake()
		{
			_cutsceneState.onUpdate += CutsceneStateUpdate;
		}

		void FixedUpdate()
		{
			OnUpdate(Time.deltaTime);
		}

		void CutsceneStateUpdate(float deltaTime)
		{
			if (currentStateTime > _cutsceneTime[(int)_currentCutscene])
			{
				if (onCutsceneFinished != null) onCutsceneFinished(_currentCutscene);
				currentState = null;
			}
		}

		public void StartCutscene(Cutscene cutscene)
		{
			if (onCutsceneStarted != null) onCutsceneStarted(cutscene);
			_currentCutscene = cutscene;
			currentState = _cutsceneState;
		}

		public void SkipCutscene(Cutscene cutscene)
		{
			currentState = null;
			if (onCutSceneSkipped != null) onCutSceneSkipped(cutscene);
			if (onCutsceneFinished != null) onCutsceneFinished(cutscene);
		}
	}
}
