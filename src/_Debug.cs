/// <summary>
/// Debug log used by the network code; it writes through Logger.
/// </summary>
public static class _Debug
{
	public static void Log(string info)
	{
		Logger.Log(info);
	}

	public static void LogWarning(string info)
	{
		Logger.LogWarning(info);
	}

	public static void LogError(string info)
	{
		Logger.LogError(info);
	}
}
