namespace NorneFen.GDK {
/// <summary>
/// ポイント保持インターフェース.
/// </summary>
public interface IPointContainer {
	/// <summary>
	/// Arrays are expected to be parallel: points[i] pairs with maxPoints[i].
	/// </summary>
	float[] points { get; }
	float[] maxPoints { get; }
}
}
