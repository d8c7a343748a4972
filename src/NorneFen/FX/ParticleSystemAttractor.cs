/*
 * Each frame, pulls the live particles of this object's ParticleSystem toward attractionPoint,
 * optionally removing those that arrive. Start resolves the target from attractionTag when one is
 * set and records the emitter-to-target direction. Update copies the particles out, steers or
 * drops each one, and writes the kept ones back.
 */
using UnityEngine;
using System.Collections.Generic;

namespace NorneFen.FX
{
[RequireComponent (typeof(ParticleSystem))]
public class ParticleSystemAttractor : MonoBehaviour
{
    public enum Arrival
    {
        Direction,
        Distance,
        Max,
    }

    public Transform attractionPoint;
    public string attractionTag;
    public float acceleration = 10f;
    public bool destroyOnArraival = true;
    public float arrivalDistance = 0.1f;
    public float delay;
    /// <summary>
    /// Direction counts a particle as arrived once it has passed the target along the direction
    /// measured in Start. Distance counts it as arrived within arrivalDistance.
    /// </summary>
    public Arrival arrival;

    protected ParticleSystem mParticleSystem;
    protected ParticleSystem.Particle[] mParticles;
    protected int mParticleCount;
    protected List<ParticleSystem.Particle> mParticleList = new List<ParticleSystem.Particle>();
    protected Vector3 mParticleDirection;

    void Start()
    {
        // Initial buffer size, which Update doubles as needed.
        mParticleCount = 100;
        mParticleSystem = GetComponent<ParticleSystem>();
        mParticles = new ParticleSystem.Particle[mParticleCount];

        if( !string.IsNullOrEmpty( attractionTag ) )
        {
            GameObject attractionObject = GameObject.FindGameObjectWithTag( attractionTag );

            if( attractionObject )
            {
                attractionPoint = attractionObject.transform;
            }
        }

        // Measured only once, so moving the target or emitter after Start does not change the
        // direction that Arrival.Direction tests against.
        if( attractionPoint )
            mParticleDirection = ( attractionPoint.position - transform.position ).normalized;
    }

    void Update()
    { 
        if( !attractionPoint ) 
            return;

        // Doubles until the buffer holds every particle; for example, 250 particles grow it from
        // 100 to 200 to 400.
        while( mParticleSystem.particleCount > mParticleCount )
        {
            mParticleCount *= 2;
            mParticles = new ParticleSystem.Particle[mParticleCount];
        }

        int numParticlesAlive = mParticleSystem.GetParticles( mParticles );

        mParticleList.Clear();

        // Change only the particles that are alive
        for( int i = 0; i < numParticlesAlive;  i++ )
        {
            Vector3 destVec = (attractionPoint.position - mParticles[i].position).normalized;
            float distance = Vector3.Distance(attractionPoint.position, mParticles[i].position);

            if (destroyOnArraival)
            {
                bool shouldDelete = false;

                switch (arrival)
                {
                    case Arrival.Direction:
                        // A non-positive dot product means the direction to the target now opposes
                        // the original one, so the particle has passed the target.
                        if( Vector3.Dot( destVec, mParticleDirection ) <= 0.0f )
                        {
                            shouldDelete = true;
                        }
                        break;
                    case Arrival.Distance:
                        if( distance <= arrivalDistance )
                        {
                            shouldDelete = true;
                        }
                        break;
                }

                // Skipped particles are never added to mParticleList, so SetParticles removes
                // them.
                if( shouldDelete )
                    continue;
            }

            // startLifetime minus the remaining lifetime is the particle's age, and steering
            // starts only after delay seconds.
            if( mParticles[i].startLifetime - mParticles[i].lifetime >= delay )
            {
                float velocity = Vector3.Dot( destVec, mParticles[i].velocity );
                // Blends the velocity projected onto the target direction with the current
                // velocity by clamp(distance-1, 0, 1). At distance 2 or more the current velocity
                // is kept, at 1 or less only the part toward the target remains, and at 1.5 the
                // two are mixed evenly.
                Vector3 dirVelocity = Vector3.Lerp( velocity * destVec, mParticles[i].velocity, Mathf.Clamp( distance - 1.0f , 0.0f, 1.0f ) );
                
                mParticles[i].velocity = ( dirVelocity + destVec * acceleration * Time.deltaTime );
            }

            mParticleList.Add( mParticles[i] );
        }

        if( numParticlesAlive > 0 )
        {
            mParticleSystem.SetParticles( mParticleList.ToArray(), mParticleList.Count );
        }
    }
}
}
