/*
 * Spawns blood effect prefabs from Resources at a given position and rotation. The two helpers
 * differ only in prefab.
 */
using UnityEngine;

public class Effects : MonoBehaviour
{


	public static void Blood1 (Vector3 position, Quaternion rotation)
	{
		GameObject.Instantiate(Resources.Load ("Effect-blood5"), position, rotation);
	}

	public static void Blood2 (Vector3 position, Quaternion rotation)
	{
		GameObject.Instantiate(Resources.Load ("Effect-blood16"), position, rotation);
	}
}
