/*
 * Base for logic components that are entered and left as a unit. mActive says whether the logic
 * runs, and mProcessing says whether its own work is unfinished. EnterLogic sets both and raises
 * onEnterLogic, EndProcessing clears only mProcessing, and LeaveLogic clears both and raises
 * onLeaveLogic. While the logic is active, Update calls CheckStatus every frame, and static
 * helpers broadcast status changes and call methods looked up by name.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using UnityEngine;

namespace NorneFen.Logic
{
public abstract class LogicBase : DataContainer
{
    //--------------------------------------
    // Variable

    public static bool	debugTrace;

	/// <summary>
	/// Stack frames captured on the last enter and leave, filled only while debugTrace is set.
	/// </summary>
	public StackFrame[]		leavedFrom;
	public StackFrame[]		enteredFrom;

	[NonSerialized]
	public LogicBase	parentLogic;

	[NonSerialized]
	public LogicBase	replacement;

    /// <summary>
    /// Public so a parent status logic can mark a registered sub-logic inactive directly.
    /// </summary>
    public bool			mActive;
    public bool			mProcessing;

    public EventDelegates1<LogicBase>  onEnterLogic = new EventDelegates1<LogicBase>();
    public EventDelegates1<LogicBase>  onLeaveLogic = new EventDelegates1<LogicBase>();
    public EventDelegates1<LogicBase>  onLeaveParentStatus = new EventDelegates1<LogicBase>();

    public static EventDelegates3<LogicBase, string, string>  onChangeAllStatus = new EventDelegates3<LogicBase, string, string>();

    //--------------------------------------
    // Property

    public virtual bool isActive { get { return mActive; } }
    public virtual bool isProcessing { get { return mProcessing; } }

    //--------------------------------------
    // Function

    public virtual void OnEnterLogic() {}
    public virtual void OnLeaveLogic() {}
    public virtual void OnLeaveParentStatus() {}

    public virtual void GoNextStatus()  {}
    public virtual void CheckStatus()   {}

    public virtual void SetReplacement (LogicBase replacement) {
        this.replacement = replacement;
    }

	//--------------------------------------
    // Monobehaviour Function

    protected virtual void Awake()      {}
    protected virtual void Start()      {}

    protected virtual void OnDestroy()  {}

    protected virtual void Update()     {
        if (mActive) { CheckStatus(); }
    }

	//--------------------------------------
    // Public Function

    // エントリー処理
	public virtual void EnterLogic() {
        // Entering twice without a LeaveLogic in between throws, so callers must pair the two
        // calls.
        if (mActive) { throw new Exception("LogicBase.EnterLogic() error : already activated !!!"); }

        Logger.Log("EnterLogic (" + GetType().ToString() + ") : ");
		if (debugTrace) {
			StackTrace st = new StackTrace (true);
			enteredFrom = st.GetFrames ();
		}

		// enable が false だと Update が動かないので
		enabled = true;
		mActive = true;
		mProcessing = true;

		// The overridable hook runs before the onEnterLogic subscribers.
		OnEnterLogic();
		if (onEnterLogic != null) { onEnterLogic.Invoke(this); }
	}

	/// <summary>
	/// Clearing only mProcessing tells a parent's CheckStatus that this logic's work is done while
	/// the logic stays active.
	/// </summary>
	public virtual void EndProcessing() {
		mProcessing = false;
	}

	// 親ロジックを抜けた時の処理
    public virtual void LeaveLogic() {
        if (!mActive) { return; } // 止まっている時は呼ばれないので。

        Logger.Log("LeaveLogic (" + GetType().ToString() + ") : ");
		if (debugTrace) {
            var st = new System.Diagnostics.StackTrace (true);
			leavedFrom = st.GetFrames ();
		}

		// EndProcessing() が呼ばれてなければ enterlogic から exitlogic に呼び出されたら
		// 終了イベントが 2 回呼ばれることになるので、その対価
		// InterstitialPage は EndProcessing を呼んでなかった
		// ※EndProcessing は LeaveLogic() の直前に呼ぶ事。
		// OnLeaveLogic() 内から EnterLogic() が呼ばれた場合に、ループしてしまう
		mProcessing = false;
        mActive = false;

		OnLeaveLogic();
        if (onLeaveLogic != null) { onLeaveLogic.Invoke(this); }
    }

    /// <summary>
    /// Runs without checking mActive; a parent status logic calls it right after LeaveLogic on each
    /// of its sub-logics.
    /// </summary>
    public void LeaveParentStatus() {
        OnLeaveParentStatus();
        if (onLeaveParentStatus != null) { onLeaveParentStatus.Invoke(this); }
    }

    //--------------------------------------
    // Static Function

	public static void InvokeChageAllStatus(LogicBase logic, string prevStatus, string nextStatus)	{
		if (onChangeAllStatus != null) { onChangeAllStatus.Invoke(logic, prevStatus, nextStatus); }
	}

	// クラスを遡ってサブクラスで生成したメソッドを呼ぶ
	public static object InvokeMethod (object obj, string method, object[] parms) {
		// Walks from the runtime type toward LogicBase and invokes the first method with that
		// name. This reaches private methods of intermediate classes, which GetMethod on the
		// derived type would not return. Methods declared on LogicBase are never searched, and
		// null comes back both when no type has the method and when it returns void, so callers
		// treat a missing hook as a no-op.
		BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.InvokeMethod;

		for (Type type = obj.GetType(); type != null && type != typeof(LogicBase); type = type.BaseType) {
			MethodInfo mi = type.GetMethod(method, flags);

			if (mi != null) {
				return mi.Invoke(obj, flags, null, parms, null);
			}
		}
		return null;
	}
}

}
