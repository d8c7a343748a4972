// Stand-in for Unity's UnityEngine.Input: keys the host pressed with EngineHost.SetKeyDown (one frame); no mouse or touch.
namespace UnityEngine
{
	public static class Input
	{
		public static bool GetKeyDown(KeyCode key) { return EngineHost.IsKeyDown(key); }
		public static bool GetMouseButton(int button) { return button == 0 && EngineHost.touching; }
	}
}
