using UnityEngine;

public class MirrorCamera : MonoBehaviour {
	Transform playerCamera;
	// Use this for initialization
	void Start ()
	{
		if (Camera.main != null)
			playerCamera = Camera.main.transform;
	}
	
	// Update is called once per frame
	void Update () { 
		if (playerCamera != null)
		{
			transform.rotation = Quaternion.Euler(playerCamera.eulerAngles.x, -playerCamera.eulerAngles.y, playerCamera.eulerAngles.z);
		}
		else
		{
			Start ();
		}
	}
}
