// Stand-in for Unity's UnityEngine.Behaviour: a component that can be enabled and disabled (OnEnable/OnDisable).
namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool mEnabled = true;

		public bool enabled
		{
			get { return mEnabled; }
			set
			{
				if (mEnabled == value) return;
				mEnabled = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if (mb == null || mGameObject == null || !mb.mAwoken || mDestroyed || !mGameObject.activeInHierarchy) return;
				EngineHost.CallMessage(mb, value ? "OnEnable" : "OnDisable");
			}
		}
	}
}
