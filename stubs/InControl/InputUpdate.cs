// Stand-in for InControl (the real input library cannot be had here): its per-frame update, run by the
// stand-in engine before Update.
namespace UnityEngine
{
	internal static partial class EngineLoop
	{
		static partial void InputUpdate()
		{
			InControl.InputManager.UpdateInternal();
		}
	}
}
