// Stand-in for Unity's small enums (SendMessageOptions, Space, LogType, SystemLanguage, NetworkReachability, KeyCode, TextureFormat, FontStyle).
namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public enum Space { Self = 1 }

	public enum LogType { Error = 0, Warning = 2, Log = 3, Exception = 4 }

	public enum NetworkReachability { NotReachable = 0, ReachableViaLocalAreaNetwork = 2 }

	public enum TextureFormat { RGBA32 = 4 }

	public enum FontStyle { Bold = 1 }

	public enum SystemLanguage { Chinese = 6, English = 10, Unknown = 42 }

	public enum KeyCode { Escape = 27 }
}
