/*
 * Shows one of several child effect objects and destroys its own GameObject once that effect has
 * finished playing. InitPrefab assigns textures to particle materials whose names match the
 * texture names. Set activates only the child at index (int)type and deactivates the rest. Update
 * waits for the active child's animation and particles to stop.
 */
using UnityEngine;

namespace Adv.Character
{
	public class FeelingEffect : BehaviourBase
	{
		[SerializeField] [ObjectSet(new string[] {
			"FeelingEffect_00_none",
			"FeelingEffect_01_romance",
			"FeelingEffect_02_surprise",
			"FeelingEffect_03_andry",
			"FeelingEffect_04_sad",
			"FeelingEffect_05_happy",
			"FeelingEffect_06_fun",
			"FeelingEffect_07_gloomy"
		})] GameObject[] goFeelings;

		Animation anm;
		ParticleSystem[] particles;

		public void InitPrefab(Texture2D[] textures)
		{
			ParticleSystemRenderer[] renderers = gameObject.GetComponentsInChildren<ParticleSystemRenderer>(true);

			foreach (var tex2D in textures)
			{
				if (tex2D == null)
				{
					continue;
				}

				foreach (var renderer in renderers)
				{
					if (renderer.sharedMaterial == null)
					{
						continue;
					}

					if (renderer.sharedMaterial.name == tex2D.name)
					{
						// This changes the shared material, so every renderer that uses it sees
						// the new texture.
						renderer.sharedMaterial.mainTexture = tex2D;
					}
				}
			}
		}

		public void Set(FeelingType type)
		{
			for (int i = 0; i < goFeelings.Length; i++)
			{
				var go = goFeelings[i];
				if (go != null)
				{
					// A type outside the array deactivates every child and leaves the cached
					// animation and particles unchanged.
					go.SetActive(i == (int)type);
					if (go.activeSelf)
					{
						anm = go.GetComponent<Animation>();
						particles = go.GetComponentsInChildren<ParticleSystem>(true);
					}
				}
			}
		}

		void Update()
		{
			// If Set has not been called, both caches are empty, so the first Update destroys the
			// object.
			if (anm != null && anm.isPlaying)
			{
				return;
			}

			if (particles != null)
			{
				foreach (var p in particles)
				{
					// IsAlive(false) checks only that system, not its children. Any system still
					// alive keeps the effect in place.
					if (p != null && p.IsAlive(false))
					{
						return;
					}
				}
			}

			Destroy(gameObject);
		}
	}
}
