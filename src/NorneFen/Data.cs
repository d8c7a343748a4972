/*
 * Interfaces for named data: a container exposes a data class, its data names and several
 * UpdateData overloads; an observer receives the container, the data name, the value and the
 * value's Type; a serializable container has a preparation step that takes a tag and parses named
 * configuration values under a tag, returning a bool.
 */
namespace NorneFen {
/// <summary>
/// データ容器インタフェース.
/// </summary>
public interface IDataContainer {
	DataManager.DataClass dataClass { get; }

	string[] dataNames { get; }

	void UpdateData();
	void UpdateData(string dataName);
	void UpdateData(string dataName, object dataValue);
	/// <summary>
	/// This overload takes double start and end values and float delay and duration rather than a
	/// single object value.
	/// </summary>
	void UpdateData(string dataName, double fromValue, double toValue, float delay, float duration);
}

/// <summary>
/// データオブサーバインタフェース.
/// </summary>
public interface IDataObserver {
	void OnUpdateData(IDataContainer container, string dataName, object dataValue, System.Type dataType);
}

/// <summary>
/// シリアライズ可能容器インタフェース.
/// </summary>
public interface ISerializableContainer {
	void PrepareSerialze(string tag);
	bool ParseCustomConfiguration(string configName, string configValue, string tag);
}
}
