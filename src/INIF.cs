/// <summary>
/// Callback delegate that receives a single string.
/// </summary>
public delegate void WWWCallBack(string str);
