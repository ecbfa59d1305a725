/*
 * Destroys its GameObject on the first frame in which no ParticleSystem or Animation on it or its
 * children is still playing.
 */
using UnityEngine;

public class CAutoDestruct : MonoBehaviour
{
	private void Update()
	{
		foreach (ParticleSystem particles in GetComponentsInChildren<ParticleSystem>())
		{
			if (particles.isPlaying)
			{
				return;
			}
		}
		foreach (Animation animation in GetComponentsInChildren<Animation>())
		{
			if (animation.isPlaying)
			{
				return;
			}
		}
		Destroy(gameObject);
	}
}
