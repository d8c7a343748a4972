namespace NorneFen.Network {
/// <summary>
/// データ要求オブジェクトインタフェース.
/// </summary>
public interface IDataAgent {
	/// <summary>
	/// Starts a request for responder and returns whether it was issued; Cancel stops the one for
	/// the same responder.
	/// </summary>
	bool Request(IDataResponder responder);

	void Cancel(IDataResponder responder);
}

/// <summary>
/// データ応答オブジェクトインタフェース.
/// </summary>
public interface IDataResponder {
	/// <summary>
	/// 処理の開始直前に呼ばれるコールバック.
	/// </summary>
	bool OnBeginConnect();

	/// <summary>
	/// 処理の終了直後に呼ばれるコールバック.
	/// </summary>
	void OnEndConnect();

	/// <summary>
	/// 処理が成功した直後に呼ばれるコールバック.
	/// </summary>
	bool OnSuccess(string messageBody);

	/// <summary>
	/// 処理が失敗した場合に呼ばれるコールバック.
	/// </summary>
	bool OnError(string messageBody);
}
}
