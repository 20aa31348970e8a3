using UnityEngine;

/// <summary>
/// Base of the game's managers. Instance finds the object in the scene when instance is not set yet
/// (or its object was destroyed), so it works from another object's Awake.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	public static T instance;

	public static T Instance
	{
		get
		{
			if (instance == null)
				instance = FindObjectOfType<T>();
			return instance;
		}
	}
}
