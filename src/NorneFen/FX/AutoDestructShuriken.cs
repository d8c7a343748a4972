/*
 * Every checkGap seconds, polls the particle systems under this object. Once they have been seen
 * alive and later none are alive, the object goes back to the ObjectCacheManager pool, unless
 * OnlyDeactivate is set.
 */
using UnityEngine;

namespace NorneFen.FX
{
public class AutoDestructShuriken : MonoBehaviour
{
    public float checkGap = 0.5f;
    public bool OnlyDeactivate;

    private ParticleSystem[] mParticleSystems = new ParticleSystem[0];
	private float mElapsedTime;
    private bool mIsPlaying;

    void OnEnable()
    {
		// Fetched again on each enable so that a reused pooled object picks up its current
		// children.
		mParticleSystems = GetComponentsInChildren<ParticleSystem>();
		mElapsedTime = 0.0f;
	}

	void Update()
	{
		if( mParticleSystems.Length == 0 )
			return;

		mElapsedTime += Time.deltaTime;
		
		if( mElapsedTime < checkGap )
			return;

		mElapsedTime = 0.0f;

        bool isPlaying = false;

		foreach( ParticleSystem particleSystem in mParticleSystems )
		{
			if( particleSystem != null && particleSystem.IsAlive(false) )
			{
                isPlaying = true;

				break;
			}
		}

        // Acts only when the state changes, so a dead reading before any live one does nothing.
        if (mIsPlaying == isPlaying)
            return;

        if (!isPlaying)
        {
            if (OnlyDeactivate)
                return;

            ManagerBase<ObjectCacheManager>.instance.Return(gameObject);
        }
        else
        {
            mIsPlaying = true;

            return;
        }
    }
}
}
