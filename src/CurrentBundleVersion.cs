/// <summary>
/// Holds the bundle version as a single static read-only string for other code to read.
/// </summary>
public static class CurrentBundleVersion {
	public static readonly string version = "1.0.1";
}
