// Stand-in for Unity's UnityEngine.ParticleSystem: holds state; "plays" for its duration, counts only the particles the game sets;
// while it plays, hits the active colliders on its layer by a plain rule (no physics).
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position;
			public Vector3 velocity;
			public float lifetime;
			public float startLifetime;
			public uint randomSeed;
		}

		public struct CollisionEvent
		{
			public Vector3 intersection;
			public Collider collider;
		}

		public float duration = 1f;
		public bool loop;
		public bool playOnAwake = true;
		public float startSpeed = 5f;
		public float startSize = 1f;
		public float startLifetime = 1f;
		public float gravityModifier;
		public float emissionRate = 10f;
		Particle[] mParticles = new Particle[0];
		CollisionEvent[] mEvents = new CollisionEvent[0];
		float mStart = -1f;
		bool mPlaying;

		public bool isPlaying { get { return mPlaying && (loop || Time.time < mStart + duration); } }
		public int particleCount { get { return mParticles.Length; } }
		public int safeCollisionEventSize { get { return mEvents.Length; } }

		public void Play(bool withChildren)
		{
			mPlaying = true;
			mStart = Time.time;
			if (withChildren) foreach (ParticleSystem c in Children()) c.Play(false);
		}

		public void Stop(bool withChildren)
		{
			mPlaying = false;
			if (withChildren) foreach (ParticleSystem c in Children()) c.Stop(false);
		}

		public void Clear() { Clear(true); }

		public void Clear(bool withChildren)
		{
			mParticles = new Particle[0];
			if (withChildren) foreach (ParticleSystem c in Children()) c.Clear(false);
		}

		public bool IsAlive(bool withChildren)
		{
			bool alive = isPlaying || mParticles.Length > 0 || (mStart >= 0f && Time.time < mStart + duration + startLifetime && mPlaying);
			if (!alive && withChildren) foreach (ParticleSystem c in Children()) if (c.IsAlive(false)) return true;
			return alive;
		}

		public int GetParticles(Particle[] particles)
		{
			int n = System.Math.Min(particles.Length, mParticles.Length);
			System.Array.Copy(mParticles, particles, n);
			return n;
		}

		public void SetParticles(Particle[] particles, int size)
		{
			mParticles = new Particle[System.Math.Max(0, System.Math.Min(size, particles.Length))];
			System.Array.Copy(particles, mParticles, mParticles.Length);
		}

		public int GetCollisionEvents(GameObject go, CollisionEvent[] collisionEvents)
		{
			int n = System.Math.Min(collisionEvents.Length, mEvents.Length);
			System.Array.Copy(mEvents, collisionEvents, n);
			return n;
		}

		// A frame's collisions (the engine calls it after Update): each active collider on the system's layer (the
		// layers its collision module collides with) takes as many hits at its position as the frame emits, and the
		// system's object gets OnParticleCollision with the collider's.
		internal void Collide()
		{
			int count = Mathf.CeilToInt(emissionRate * Time.deltaTime);
			if (!isPlaying || count == 0) return;
			foreach (Object o in EngineHost.FindAll(typeof(Collider), false))
			{
				Collider c = (Collider)o;
				if (!c.enabled || c.gameObject.layer != gameObject.layer) continue;
				mEvents = new CollisionEvent[count];
				for (int i = 0; i < count; ++i) mEvents[i] = new CollisionEvent { intersection = c.transform.position, collider = c };
				gameObject.SendMessage("OnParticleCollision", c.gameObject, SendMessageOptions.DontRequireReceiver);
			}
		}

		ParticleSystem[] Children()
		{
			ParticleSystem[] all = GetComponentsInChildren<ParticleSystem>(true);
			return System.Array.FindAll(all, p => p != this);
		}

		internal override void Activated() { if (playOnAwake) Play(false); }
	}
}
