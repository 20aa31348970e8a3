using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Flies UI particles (clones of the particle template, or bare positions without one) from `from` to
/// `target`, one every interval, each in flyTime. A particle is disabled when it arrives; the first
/// arrival of an Activate calls onFirstParticleDisabled (the reward screens update their counters then).
/// </summary>
public class UiParticleEmitter : MonoBehaviour
{
	public Transform from;
	public Transform target;
	public GameObject particle;
	public int amount = 10;
	public float flyTime = 0.5f;
	public float interval = 0.05f;
	public Action onFirstParticleDisabled;

	List<float> ages = new List<float>();
	List<GameObject> particles = new List<GameObject>();
	List<Vector3> starts = new List<Vector3>();
	bool firstArrived;

	public void Activate()
	{
		firstArrived = false;
		for(int i = 0; i < amount; i++)
		{
			GameObject clone = null;
			if(particle != null)
			{
				clone = Instantiate(particle);
				clone.transform.SetParent(transform);
				clone.transform.position = from.position;
				clone.SetActive(false);
			}
			// A negative age is the wait before the particle sets off.
			ages.Add(-i * interval);
			particles.Add(clone);
			starts.Add(from.position);
		}
	}

	public void Reset()
	{
		for(int i = 0; i < particles.Count; i++)
		{
			if(particles[i] != null) Destroy(particles[i]);
		}
		ages.Clear();
		particles.Clear();
		starts.Clear();
	}

	void Update()
	{
		for(int i = ages.Count - 1; i >= 0; i--)
		{
			ages[i] += Time.deltaTime;
			GameObject particleObject = particles[i];
			if(ages[i] < 0f) continue;
			if(ages[i] < flyTime)
			{
				if(particleObject != null)
				{
					particleObject.SetActive(true);
					particleObject.transform.position = Vector3.Lerp(starts[i], target.position, ages[i] / flyTime);
				}
				continue;
			}
			if(particleObject != null)
			{
				particleObject.SetActive(false);
				Destroy(particleObject);
			}
			ages.RemoveAt(i);
			particles.RemoveAt(i);
			starts.RemoveAt(i);
			if(!firstArrived)
			{
				firstArrived = true;
				if(onFirstParticleDisabled != null) onFirstParticleDisabled();
			}
		}
	}
}
