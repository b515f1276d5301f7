// Stand-in for Unity's UnityEngine.Time (the real engine cannot be had here): scaled and unscaled
// clocks advanced by the host's frames; inside FixedUpdate deltaTime is the fixed step.
namespace UnityEngine
{
	public static class Time
	{
		static float _deltaTime;

		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float fixedTime { get; internal set; }
		public static int frameCount { get; private set; }

		public static float deltaTime
		{
			get { return EngineLoop.inFixedStep ? fixedDeltaTime : _deltaTime; }
		}

		internal static void BeginFrame(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			unscaledTime += dt;
			_deltaTime = dt * timeScale;
			time += _deltaTime;
		}

		internal static void Reset()
		{
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
			time = unscaledTime = unscaledDeltaTime = fixedTime = _deltaTime = 0f;
			frameCount = 0;
		}
	}
}
