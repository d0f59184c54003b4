using UnityEngine;

public class DisableForPlatform : MonoBehaviour
{
	public enum Platform
	{
		android,
		ios,
		pc
	}
	public Platform platform = Platform.android;

	// Use this for initialization
	void Start ()
	{
		if (platform == Platform.android)
		{
			gameObject.SetActive(false);
		}
	}
}
