namespace HTMLEngine {
public enum HtLogLevel {
   /// <summary>
   /// Ordered by severity, from Debug 0 to Error 3.
   /// </summary>
   Debug,    /// デバックレベル
   Info,     /// 情報レベル(致命的ではないエラー/サポートしていない書式エラー）
   Warning,  /// 警告レベル(無視して出力も可能)
   Error     /// エラーレベル(バグかプログラムミス）
}
}
