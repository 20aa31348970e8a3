using UnityEngine;

/// <summary>
/// Plays its Animation while enabled (started again whenever it ends) and stops it when disabled.
/// </summary>
public class PlayAnimation : MonoBehaviour
{
	public Animation anim;

	void OnEnable()
	{
		if(anim == null) anim = GetComponent<Animation>();
		if(anim != null) anim.Play();
	}

	void Update()
	{
		if(anim != null && !anim.isPlaying) anim.Play();
	}

	void OnDisable()
	{
		if(anim != null) anim.Stop();
	}
}
