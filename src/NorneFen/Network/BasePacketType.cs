/*
 * Numeric codes for base network packets, grouped by tens digit per category, where each request
 * code is odd and its result code is the next number, for example RequestSelfData 11 answered by
 * RequestSelfDataResult 12, or SendMail 77 answered by SendMailResult 78.
 */
namespace NorneFen.Network {
public enum BasePacketType {
	// ユーザセーブデータ
	RequestSelfData            = 11,
	RequestSelfDataResult      = 12,
	UploadSelfData             = 13,
	UploadSelfDataResult       = 14,
	DeleteSelfData             = 15,
	DeleteSelfDataResult       = 16,

	// 他ユーザセーブデータ
	RequestUserData            = 21,
	RequestUserDataResult      = 22,

	// フレンドセーブデータ
	RequestFriendData		   = 31,
	RequestFriendDataResult	   = 32,

	// データファイル
	UploadFile		           = 41,
	UploadFileResult	       = 42,
	DeleteFile		           = 43,
	DeleteFileResult	       = 44,

	// ユーザ評価
	UploadEvaluation           = 51,
	UploadEvaluationResult     = 52,
	Evaluate                   = 53,
	EvaluateResult             = 54,
	RequestEvaluationData      = 55,
	RequestEvaluationDataResult= 56,
	RequestEvaluationList      = 57,
	RequestEvaluationListResult= 58,
	
	// お知らせ
    RequestNoticeList          = 61,
    RequestNoticeListResult    = 62,
    RequestNoticeNewCount      = 63,
    RequestNoticeNewCountResult= 64,
    RequestNoticeContent       = 65,
    RequestNoticeContentResult = 66,

	// メール
    RequestMailList            = 71,
    RequestMailListResult      = 72,
    RequestMailCount           = 73,
    RequestMailCountResult     = 74,
    MailStatus                 = 75,
    MailStatusResult           = 76,
    SendMail                   = 77,
    SendMailResult             = 78,

	// ログ
	UploadLogCount             = 501,
	UploadLogCountResult       = 502,
	
	// パケットがおかしい
	Error                      = 999,
	Max						   = 1000,
};
}
