using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NorneFen.Util;

namespace NorneFen.GDK
{
	/// <summary>
	/// Base for actions run as coroutines; each Execute returns an ActionInstanceBase that tracks
	/// one run.
	/// </summary>
	public abstract class ActionBase : DataContainer
	{
		/// <summary>
		/// The entry point to run actions. 
		/// Be sure to check <see cref="requestStop"/> with while loop to see if it's required to stop.
		/// After the while loop, set <see cref="executing"/> to false.
		/// </summary>
		/// <param name="actionInstance"></param>
		/// <returns></returns>
		protected abstract IEnumerator ProcessExecute(ActionInstanceBase actionInstance);

		public virtual ActionInstanceBase NewActionInstance()
		{
			return new ActionInstanceBase();
		}

		/// <summary>
		/// If you intended to return false sometimes, call <see cref="IsExecutable(ActorBase, ActorBase, object)"/> to check condition internally.
		/// In this case, you need to override <see cref="_IsExecutable(ActorBase, ActorBase, object)"/> instead of this function.
		/// If you intended to return always true, just override this function.
		/// </summary>
		/// <param name="source"></param>
		/// <param name="target"></param>
		/// <param name="arg"></param>
		/// <returns></returns>
		protected virtual bool _IsExecutable(ActorBase source, ActorBase target, object arg)
		{
			return true;
		}

		/// <summary>
		/// Do not override this function to note what custom condition you have made. Override <see cref="_IsExecutable(ActorBase, ActorBase, object)"/> instead.
		/// </summary>
		/// <param name="source"></param>
		/// <param name="target"></param>
		/// <param name="arg"></param>
		/// <returns></returns>
		public bool IsExecutable(ActorBase source, ActorBase target, object arg)
		{
			// Public checks are non-virtual wrappers so subclasses only override the underscored
			// hook.
			if (_IsExecutable(source, target, arg) == false)
				return false;
			return true;
		}

		public ActionInstanceBase Execute(ActorBase source, ActorBase target, object arg)
		{
			if (IsExecutable(source, target, arg) == false)
				return null;
			
			ActionInstanceBase actionInstance = NewActionInstance();
			actionInstance.action = this;
			actionInstance.source = source;
			actionInstance.target = target;
			actionInstance.arg = arg;
			
			// Runs on this component, so the action stops if this object is disabled or destroyed.
			StartCoroutine(_ProcessExecute(actionInstance));
			
			return actionInstance;
		}

		private IEnumerator _ProcessExecute(ActionInstanceBase actionInstance)
		{
			// executing brackets the subclass coroutine, so callers and stop requests can wait for
			// it.
			actionInstance.executing = true;
			IEnumerator processing = ProcessExecute(actionInstance);
			while (processing.MoveNext() == true)
				yield return processing.Current;
			// Not reached if the coroutine is halted early, leaving executing true.
			actionInstance.executing = false;
		}

		/// <summary>
		/// If you intended to return false sometimes, call <see cref="IsStoppable(ActionInstanceBase)"/> to check condition internally.
		/// In this case, you need to override <see cref="_IsStoppable(ActionInstanceBase)"/> instead of this function.
		/// If you intended to return always true, just override this function.
		/// </summary>
		/// <param name="actionInstance"></param>
		/// <returns></returns>
		protected virtual bool _IsStoppable(ActionInstanceBase actionInstance)
		{
			return true;
		}

		/// <summary>
		/// Do not override this function to note what custom condition you have made. Override <see cref="_IsStoppable(ActionInstanceBase)"/> instead.
		/// </summary>
		/// <param name="actionInstance"></param>
		/// <returns></returns>
		public bool IsStoppable(ActionInstanceBase actionInstance)
		{
			if (_IsStoppable(actionInstance) == false)
				return false;
			return true;
		}

		/// <summary>
		/// Check the guide to java doc to see the usage of this function. 
		/// </summary>
		/// <param name="actionInstance"></param>
		/// <returns></returns>
		protected virtual IEnumerator ProcessStop(ActionInstanceBase actionInstance)
		{
			yield break;
		}

		public bool Stop(ActionInstanceBase actionInstance)
		{
			// Returns false without touching the instance when stopping is refused.
			if (IsStoppable(actionInstance) == false)
				return false;

			StartCoroutine(_ProcessStop(actionInstance));
			return true;
		}

		private IEnumerator _ProcessStop(ActionInstanceBase actionInstance)
		{
			// requestStop asks ProcessExecute to exit; ProcessStop runs only after execution has
			// ended.
			actionInstance.requestStop = true;
			actionInstance.stopping = true;
			
			// If ProcessExecute never checks requestStop, this waits for it to end naturally.
			while (actionInstance.executing == true)
				yield return null;
			
			IEnumerator processing = ProcessStop(actionInstance);
			while (processing.MoveNext() == true)
				yield return processing.Current;
			
			actionInstance.stopping = false;
		}
	}
}
