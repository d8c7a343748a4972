/*
 * Error codes grouped by hundreds with OK as zero, plus the sort orders for an evaluation list.
 */
namespace NorneFen.Network {
/// <summary>
/// エラーコード
/// </summary>
public enum ErrorCode {
	OK = 0,
	
	CONNECTION = 100,
	TIMEOUT    = 101,
	NOAPI      = 102,
	
	NORESPONSE = 110,
	PARSING    = 111,
	HANDLER    = 112,

	NORECORD   = 200,

	FAILED = 900,
	SERVER = 910,
	UNKNOWN = 911,

	Max = 1000
};

/// <summary>
/// 評価一覧取得の条件
/// </summary>
public enum EvaluationOrder {
	Time        = 0,
	Descent     = 1,
	Ascent      = 2,
	/// <summary>
	/// Max follows Ascent and so equals 3.
	/// </summary>
	Max
}
}
