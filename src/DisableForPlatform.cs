/*
 * Deactivates its game object at start when the running platform matches the chosen one; pc
 * matches any non-mobile platform, including the editor.
 */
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
		if (platform == Platform.android && Application.platform == RuntimePlatform.Android
			|| platform == Platform.ios && Application.platform == RuntimePlatform.IPhonePlayer
			|| platform == Platform.pc && !Application.isMobilePlatform)
		{
			gameObject.SetActive(false);
		}
	}
}
