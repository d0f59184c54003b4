using UnityEngine;

public class FixPosOnAndroid : MonoBehaviour
{
	public Vector3 androidLocalPosition;
	// Use this for initialization
	void Awake ()
	{
		transform.localPosition = androidLocalPosition;
	}
}
