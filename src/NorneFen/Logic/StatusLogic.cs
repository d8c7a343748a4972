/*
 * Runs an enum-driven state machine in which each enum value is a status that can own sub-logics,
 * subscribers and optional methods found by name. EnterStatus leaves the old status's sub-logics
 * and subscribers and calls OnLeave and OnEnter methods named after the old and new values. It
 * then enters the new status's sub-logics and starts a Process coroutine when one exists. While
 * the machine is active, CheckStatus waits for that coroutine and every current sub-logic to stop
 * processing, then advances to the next value or hands the check to parentLogic; when replacement
 * is set, many public calls are forwarded to it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NorneFen.UI;

namespace NorneFen.Logic
{

//ステータスを持つロジック
public abstract class StatusLogic : LogicBase
{
    //--------------------------------------
    // Variable

	public EventDelegates3<StatusLogic, int, int>  onChangeStatusBase = new EventDelegates3<StatusLogic, int, int>();

	//--------------------------------------
	// Property

	public string statusName { get { return statusNames[statusIndex]; } }

	/// <summary>
	/// Index-based view for callers that do not know the enum type; statusName reads statusNames at
	/// statusIndex.
	/// </summary>
	public abstract string[] statusNames { get; }
	public abstract int statusIndex { get; }

    //--------------------------------------
    // Function

	// ステータスを開始する
	public abstract void EnterStatus(int status);
	public abstract void EnterStatus(string status);

	public virtual bool HasStatus() { return false; }
	public virtual int StatusCount() { return 0; }

	public virtual void GetSubLogics(int i, out string statusName, out List<LogicBase> subLogics) {
		statusName = string.Empty;
		subLogics = null;
	}

	// インスペクタ表示用
	public virtual string GetCurrentStatus() {
		return string.Empty;
	}

	// 子供のステータスが変わった時
	protected void CallChangeStatus(int prevStatus, int nextStatus) {
		onChangeStatusBase.Invoke(this, prevStatus, nextStatus);
	}
}

//ステータス
public abstract class LogicStatusBase<T> : StatusLogic where T : struct, IComparable, IConvertible, IFormattable
{
    //--------------------------------------
    // Variable

    public EventDelegates2<T, T>  onChangeStatus = new EventDelegates2<T, T>();

	//--------------------------------------
	// ステータスに対応するサブロジック
	private Dictionary<T, List<LogicBase>> mSubLogics = new Dictionary<T, List<LogicBase>>();

	// ステータスによって処理すべき subscriber
	private Dictionary<T, List<ILogicStatusSubscriber<T>>> mStatusSubscribers = new Dictionary<T, List<ILogicStatusSubscriber<T>>>();
	// 存在する場合は呼ばない
	public new LogicStatusBase<T>	replacement;

	/// <summary>
	/// Static fields of a generic class are separate per closed type, so each enum T keeps its own
	/// instance list, maintained in Awake, OnEnable, OnDisable and OnDestroy.
	/// </summary>
	private static List<LogicStatusBase<T>> mInstances = new List<LogicStatusBase<T>>();

	/// <summary>
	/// Enum values in Enum.GetValues order, filled by Awake; mStatusIndex is the position of
	/// mStatus in this array.
	/// </summary>
	Array	mStatusArray;
	int		mStatusIndex;

	//　ステータス
	T	mStatus;
	//　前のステータス
	T	mPrevStatus;

	// 現在のステータスが持っているサブロジック
	List<LogicBase>	mCurrentSubLogics;

    /// <summary>
    /// Status whose Process coroutine is running, or the first value None when none runs;
    /// EnterStatus resets it so the old coroutine's loop stops.
    /// </summary>
    T	mProcessingStatus;

	//--------------------------------------
	// Property

	public static List<LogicStatusBase<T>> instances { get { return mInstances; } }

	// シーンに現在 Hierarchy に存在しているインスタンス
	// 一つのシーン内に複数存在する事は複雑であり、「不正」なので、最後に呼ばれたモノを返す
	// 注意：start の順番がバラバラなので、
	//         常に同じインスタンスを返すとは限らない
	public static LogicStatusBase<T> instance { get {
		return mInstances.Count != 0 ? mInstances[mInstances.Count-1] : null;
	} }

	/// <summary>
	/// Built in the same Enum.GetValues order as mStatusArray, so status indexes from either line
	/// up.
	/// </summary>
	public override string[] statusNames { get {
		List<string> r = new List<string>();

		foreach (T value in System.Enum.GetValues(typeof(T))) {
			r.Add(value.ToString());
		}
		return r.ToArray();
	} }

	public override int statusIndex { get { return mStatusIndex; } }

	public T	status {
		get		{ return mStatus; }
		set		{
			// Assigning the current value fires nothing. Otherwise the typed event, the
			// index-based onChangeStatusBase and the static string broadcast fire in that order.
			if (mStatus.CompareTo(value) == 0)		{ return; }

			T	prevStatus = mStatus;
			mStatus = value;
			mStatusIndex = GetStatusIndex(mStatus);

			onChangeStatus.Invoke(prevStatus, mStatus);
			CallChangeStatus(GetStatusIndex(prevStatus), mStatusIndex);

			InvokeChageAllStatus(this, prevStatus.ToString(), mStatus.ToString());
		}
	}

	public T	prevStatus	{ get { return mPrevStatus; } }

	public Dictionary<T, List<LogicBase>>	subLogics { get { return mSubLogics; } }

	public override bool isProcessing { get {
		if (base.isProcessing) { return true; }	// 自身のステータスが処理中か
		if (processingStatus) { return true; }	// 自身のステータス処理中にさらにステータスが入っているか

		// サブロジックが処理中か
		if (mCurrentSubLogics != null) {
			foreach (LogicBase l in mCurrentSubLogics) {
				if (l.isProcessing) { return true; }
			}
		}

		return false;
	} }

	// 処理中メソッド
	public string processingStatusName { get { return mProcessingStatus.ToString(); } }

	public bool processingStatus {
        // True only while a Process coroutine for the current status runs. With statuses None,
        // Intro and Play, ProcessStatus sets the marker to Intro, so this holds while status is
        // Intro and turns false once the coroutine ends or status moves on.
        get { return mProcessingStatus.CompareTo(mStatusArray.GetValue(0)) != 0
                     && mProcessingStatus.CompareTo(status) == 0; }   // 処理中のステータスでなければ
    }

	//--------------------------------------
	// Function

	protected LogicStatusBase() { }

	public override bool HasStatus() { return true; }

	public override int StatusCount() { return mStatusArray != null ? mStatusArray.Length : 0; }

	// サブスレッドをひとつずつ取得
	public override void GetSubLogics(int i, out string statusName, out List<LogicBase> subLogics) {
		// i is an index into mStatusArray; an out-of-range index throws from Array.GetValue.
		statusName = mStatusArray.GetValue(i).ToString();
		T status = GetStatusEnum(i);
		if (mSubLogics.ContainsKey(status)) {
			subLogics = mSubLogics[status];
		} else {
			subLogics = null;
		}
	}

	// インスペクタ表示用
	public override string GetCurrentStatus() {
		return mStatus.ToString();
	}

	//--------------------------------------
	// Monobehaviour Function

	protected override void Awake() {
		base.Awake();

		if (!mInstances.Contains(this))	{ mInstances.Add(this); }

		// エレメントが Enum 型ではない時は例外。
		if (!typeof(T).IsEnum) { throw new Exception(GetType().ToString() + " has not enumerator type !!!"); }

		// Enum.GetValues orders members by underlying value, so None must have the lowest value to
		// come first; the status starts there at index 0.
		mStatusArray = System.Enum.GetValues(typeof(T));
		mStatusIndex = 0;
		mStatus = (T) mStatusArray.GetValue(mStatusIndex);

		// ステータスが "None" で始まっていない時は例外。
		if (mStatusArray.GetValue(0).ToString() != "None") { throw new Exception(GetType().ToString() + " must have enumerator starting with 'None' !!!"); }

		// Every enum value gets its lists here, so lookups by status elsewhere must not run before
		// Awake.
		foreach (T s in mStatusArray) {
			// ロジックリストの初期化
			mSubLogics.Add(s, new List<LogicBase>());
			// Subscriberリストの初期化
			mStatusSubscribers.Add(s, new List<ILogicStatusSubscriber<T>>());
		}
	}

	protected virtual void OnEnable() {
		if (!mInstances.Contains(this))	{ mInstances.Add(this); }
	}

	protected virtual void OnDisable() { mInstances.Remove(this); }

	protected override void Update() {
		// Returns in edit mode, so neither CheckStatus nor the subscribers run outside play.
		if (!Application.isPlaying)	{ return; }
		base.Update();

		if (isActive) {
			// While the logic is active, subscribers registered for the current status get
			// OnUpdateStatus once per frame, after CheckStatus may already have changed status.
			foreach (ILogicStatusSubscriber<T> subscriber in mStatusSubscribers[status]) {
				subscriber.OnUpdateStatus(status);
			}
		}
	}

	protected override void OnDestroy() {
		base.OnDestroy();
		mInstances.Remove(this);
	}

	//--------------------------------------
	// Public Function

	public void RegisterSubLogic (T status, LogicBase logic) {
		if (replacement) {
			replacement.RegisterSubLogic(status, logic);
			return;
		}

		// The sub-logic is parented and marked inactive here, so EnterStatus for this status can
		// enter it and its CheckStatus can report back through parentLogic.
		List<LogicBase>	statusLogics = mSubLogics[status];
		statusLogics.Add(logic);
		logic.parentLogic = this;
		logic.mActive = false;
	}

	public void RegisterSubscriber (T status, ILogicStatusSubscriber<T> subscriber) {
		if (replacement) {
			replacement.RegisterSubscriber(status, subscriber);
			return;
		}
		mStatusSubscribers[status].Add(subscriber);
	}

	public void UnregisterSubscriber (T status, ILogicStatusSubscriber<T> subscriber) {
		if (replacement) {
			replacement.UnregisterSubscriber(status, subscriber);
			return;
		}
		mStatusSubscribers[status].Remove(subscriber);
	}

	// 現在の子供のステータスが処理中でないなら、次のステータスに行く
	public override void CheckStatus() {
		if (!isActive) { return; }	// 非アクティブなら試行なし
		if (processingStatus) { return; }  // 自身のステータスが処理中なら、子供は待つ。

		// サブロジックが処理中か
		if (mCurrentSubLogics != null) {
			foreach (LogicBase l in mCurrentSubLogics) {
				if (l.isProcessing) { return; }
			}
		}

		// Reaching here means no coroutine or sub-logic is busy, so isProcessing only reflects the
		// own mProcessing flag. If it is set, this status is done and the next one starts; if it
		// is clear, EndProcessing was called and the parent is asked to check.
		if (isProcessing) {
			// Statusが処理中の時はそのステータスの子供のステータス（サブステータス）が処理完了したかのチェックなので、
			// ステータスを次に進める。
			GoNextStatus();
		} else {
			// Statusが処理してない時は、ステータスの変更に際の子供のステータスの完了待ちなので、親に伝える。
			if (parentLogic) { parentLogic.CheckStatus(); }
		}
	}

	// ステータスを開始する
	public override void EnterStatus(int status) {
		T s = GetStatusEnum(status);
		EnterStatus(s);
	}

	public override void EnterStatus(string statusName) {
		if (replacement) {
			replacement.EnterStatus(statusName);
			return;
		}

		foreach (T s in mStatusArray) {
			if (statusName == s.ToString()) {
				EnterStatus(s);
				break;
			}
		}
	}

	// ステータスを開始する
	public virtual void EnterStatus(T status) {
		if (replacement) {
			replacement.EnterStatus(status);
			return;
		}

		// The logic must be active, entered through EnterLogic, and the target must differ from
		// the current status; either failure throws.
		if (!isActive) { throw new Exception("LogicBase.EnterStatus() error : logic is not active '" + GetType().ToString() + "' !!!"); }
		// 同じステータスには入れない
		if (status.CompareTo(this.status) == 0) { throw new Exception("LogicBase.EnterStatus() error : tried to enter same status '" + GetType().ToString() + "." + status.ToString() + "' !!!"); }

		Logger.Log("EnterStatus (" + GetType().ToString() + ") : " + this.status.ToString() + " -> " + status.ToString());

		mPrevStatus = this.status;

		// 子供の抜けイベント
		if (mCurrentSubLogics != null) {
			// Each sub-logic of the old status is left and then told that its parent status ended.
			foreach (LogicBase c in mCurrentSubLogics) {
				c.LeaveLogic();
				c.LeaveParentStatus();
			}
		}

		// Subscribers of the old status are told first, then its OnLeave method runs. With None,
		// Intro and Play, moving from Intro to Play calls OnLeaveIntro here and OnEnterPlay below,
		// and each call is skipped when the method is not declared.
		foreach (ILogicStatusSubscriber<T> subscriber in mStatusSubscribers[this.status]) {
			subscriber.OnLeaveStatus(this.status);
		}

		// ステータスの抜けイベント
		InvokeMethod(this, "OnLeave" + this.status.ToString(), null);

		// 前のステータスのコルーチンを止めるため、処理中ステータスを None に戻す
		mProcessingStatus = (T) mStatusArray.GetValue(0);

		// ここで重要なのが、ステータスを現在の処理途中にステータスを変更できちゃうこと。
		this.status = status;

		// ステータスに入ったイベント
		InvokeMethod(this, "OnEnter" + this.status.ToString(), null);

		// Diceroll とか演出の為に、
		// とりあえず、イベント発生させておく。
		// コルーチンが終わり次第Exitするけど、
		// この辺、終わりと次の始まりの間に隙間できそうなんだよねー。
		if (mSubLogics.ContainsKey(this.status)) {
			mCurrentSubLogics = mSubLogics[this.status];
		} else {
			mCurrentSubLogics = null;
		}

		// new status の子供が追加可能な状態にする。
		if (mCurrentSubLogics != null) {
			foreach (LogicBase c in mCurrentSubLogics) {
				c.EnterLogic();
			}
		}

		foreach (ILogicStatusSubscriber<T> subscriber in mStatusSubscribers[this.status]) {
			subscriber.OnEnterStatus(this.status);
		}

		// コルーチンで処理するステータスであれば処理の完了を待つ
		if (status.CompareTo(this.status) == 0) {
			string method = "Process" + status.ToString();
			System.Collections.IEnumerator process = (System.Collections.IEnumerator)InvokeMethod(this, method, null);
			if (process != null)	{ StartCoroutine(ProcessStatus(status, process)); }
		}
	}

	/// <summary>
	/// Advances mStatusIndex as a side effect and returns the value at the new index, using the
	/// argument only at the end. At index 1 of None, Intro, Play it moves to 2 and returns Play; at
	/// index 2 it returns the argument unchanged.
	/// </summary>
	public virtual T GetNextStatus(T status) {
		if (replacement) { return replacement.GetNextStatus(status); }

		if (mStatusIndex + 1 >= mStatusArray.Length) { return status; }

		return (T) mStatusArray.GetValue(mStatusIndex += 1);
	}

	// 指定ステータスの処理をコルーチンで行う
	protected virtual System.Collections.IEnumerator ProcessStatus(T status, System.Collections.IEnumerator process) {
		// ステータスの処理を開始したので、処理中のステータスに設定
		// 終了したら Zero に戻す。
		mProcessingStatus = this.status;

		while (process.MoveNext()) {
			// Checked both before and after each yield, so a status change, which resets
			// mProcessingStatus, stops the old enumerator without running another step of it.
			if (mProcessingStatus.CompareTo(status) != 0) {
				Logger.Log("LogicBase.ProcessStatus() : status changed while processing coroutine (" + status.ToString() + " -> " + mProcessingStatus.ToString() + ") '" + process.ToString() + "'");
				break;
			}
			yield return process.Current;
			if (mProcessingStatus.CompareTo(status) != 0) {
				Logger.Log("LogicBase.ProcessStatus() : status changed while processing coroutine (" + status.ToString() + " -> " + mProcessingStatus.ToString() + ") '" + process.ToString() + "'");
				break;
			}
		}

		// コルーチンの正常終了
		if (mProcessingStatus.CompareTo(status) == 0) {
			mProcessingStatus = (T) mStatusArray.GetValue(0);
		}
	}

	// 処理完了、次のステータスに進む
	public override void GoNextStatus() {
		if (replacement) {
			replacement.GoNextStatus();
			return;
		}
		T	next_status = GetNextStatus(status);

		// At the last enum value GetNextStatus returns the same status, so the parent is asked to
		// check once this logic's own work is finished.
		if (status.CompareTo(next_status) != 0) {
			EnterStatus (next_status);
		} else if (!isProcessing && parentLogic) {
			parentLogic.CheckStatus ();
		}
	}

	public override void LeaveLogic() {
		if (replacement) {
			replacement.LeaveLogic();
			return;
		}

		if (!mActive) { return; }

		// Stops the running Process coroutine, and any other coroutines on this component, before
		// the status is reset.
		StopAllCoroutines();

		Logger.Log("LeaveStatus (" + GetType().ToString() + ") : " + status.ToString() + " -> " + mStatusArray.GetValue(0).ToString());

		if (mCurrentSubLogics != null) {
			foreach (LogicBase c in mCurrentSubLogics) {
				c.LeaveLogic();
				c.LeaveParentStatus();
			}
		}

		foreach (ILogicStatusSubscriber<T> subscriber in mStatusSubscribers[status]) {
			subscriber.OnLeaveStatus(status);
		}

		// ステータスの初期化
		mStatusIndex = 0;
		// Assigning through the property fires the change events from the current status back to
		// None; no OnLeave method is invoked on this path.
		status = (T) mStatusArray.GetValue(mStatusIndex);
		mProcessingStatus = (T) mStatusArray.GetValue(0);

		base.LeaveLogic();
	}

	public T GetStatusEnum(int status) {
		if (replacement) { return replacement.GetStatusEnum(status); }

		string	str = mStatusArray.GetValue(status).ToString();
		return (T) System.Enum.Parse(typeof(T), str);
	}

	public int GetStatusIndex(T status) {
		if (replacement) { return replacement.GetStatusIndex(status); }

		int	status_i = 0;
		foreach (object o in mStatusArray) {
			if (status.CompareTo((T) o) == 0)	{ return status_i; }
			status_i++;
		}

		return -1;
	}

	public override void SetReplacement (LogicBase replacement) {
		if (replacement == this) {
			Logger.LogException(new Exception ("LogicStatusBase<>.SetReplacement() error : tried to replace with self '" + name + "' !!!"));
			return;
		}

		base.SetReplacement(replacement);
		// The typed field hides the base one. It becomes null when replacement is a logic of
		// another type, while the base field keeps the reference.
		this.replacement = replacement as LogicStatusBase<T>;
	}
}

}
