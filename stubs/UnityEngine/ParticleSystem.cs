// Stand-in of the Unity engine API: ParticleSystem (keeps its state; emits nothing).
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public bool enableEmission = true;
		public Color startColor = Color.white;
		public bool isPlaying { get; private set; }
		public bool isStopped => !isPlaying;
		/// <summary>
		/// This is always zero in this stub, which emits nothing, unlike Unity, which counts the
		/// live particles.
		/// </summary>
		public int particleCount => 0;

		public void Play(bool withChildren = true) => Each(withChildren, p => p.isPlaying = true);
		public void Stop(bool withChildren = true) => Each(withChildren, p => p.isPlaying = false);
		public void Clear(bool withChildren = true) { }

		void Each(bool withChildren, System.Action<ParticleSystem> act)
		{
			if (!withChildren)
				act(this);
			else
				foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true))
					act(p);
		}
	}
}
