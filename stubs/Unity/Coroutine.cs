// Stand-in for Unity's yield instructions (YieldInstruction, Coroutine, WaitForSeconds, WaitForEndOfFrame, AsyncOperation).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float mSeconds;
		public WaitForSeconds(float seconds) { mSeconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	/// <summary>
	/// Offers only isDone in this stub, while Unity's AsyncOperation also has progress, priority
	/// and allowSceneActivation.
	/// </summary>
	public class AsyncOperation : YieldInstruction
	{
		internal bool mDone;
		public bool isDone { get { return mDone; } }
	}

	// A running coroutine: a stack of nested enumerators and what the top one waits for.
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour mOwner;
		internal string mMethodName;
		internal Stack<IEnumerator> mStack = new Stack<IEnumerator>();
		internal object mWait;
		internal float mResumeTime;
		internal int mStartFrame;
		internal bool mDone;

		internal void Stop() { mDone = true; mStack.Clear(); }

		// Runs the coroutine until its next yield; false when finished.
		internal void Advance()
		{
			while (!mDone)
			{
				if (mStack.Count == 0) { mDone = true; break; }
				IEnumerator top = mStack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (System.Exception e)
				{
					Debug.LogException(e);
					Stop();
					break;
				}
				if (mDone) break;
				if (!more) { mStack.Pop(); continue; }
				object y = top.Current;
				if (y is Coroutine && ((Coroutine)y).mDone) continue;
				if (y is IEnumerator)
				{
					mStack.Push((IEnumerator)y);
					continue;
				}
				mWait = y;
				if (y is WaitForSeconds) mResumeTime = Time.time + ((WaitForSeconds)y).mSeconds;
				break;
			}
		}

		internal bool Ready(bool endOfFrame)
		{
			object w = mWait;
			if (w is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (w == null) return true;
			if (w is WaitForSeconds) return Time.time >= mResumeTime;
			if (w is Coroutine) return ((Coroutine)w).mDone;
			if (w is WWW) return ((WWW)w).isDone;
			if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
			return true;
		}
	}
}
