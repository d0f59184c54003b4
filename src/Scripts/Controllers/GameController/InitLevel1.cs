/*
 * Prepares level 1 on Start. It sets ambient light, uses one named grave and drops a shovel at a
 * fixed spot. Once Account.LevelsPassed reaches GameController.levelsQuantity, it also places
 * seven more weapons and reshapes the colliders of three of them. It then gives the nurse random
 * stockings. The static light helpers change lighting only when visual settings are low, except
 * that night ambient is set for every setting.
 */
using UnityEngine;

public class InitLevel1 : MonoBehaviour  
{
	private Grave grave;

	void Start () 
	{
		RenderSettings.ambientIntensity = 0.7f;

		grave = GameObject.Find("grave_02 (2)").GetComponent<Grave>();
		grave.Use();
		Instantiate( Resources.Load("Weapon/Weapon-shovel"), new Vector3(32.3f, 3.04f, -105.95f), Quaternion.Euler(new Vector3( 11.1458f, 171.2415f, -176.2416f)));

		// Reached only when the count of passed levels is at least levelsQuantity.
		if(Account.LevelsPassed >= GameController.levelsQuantity)
		{
			Instantiate( Resources.Load("Weapon/Weapon-bat"), new Vector3(-127.22f, -4.298f, 61.956f), Quaternion.Euler(new Vector3(   56.5621f, -180f, -180f)));
			Instantiate( Resources.Load("Weapon/Weapon-crowbar"), new Vector3(-7.29f, 36.42f, -1.51f), Quaternion.Euler(new Vector3(   0, 0, 26)));
			// Instantiate returns Object, so the cast is needed before GetComponent can adjust the
			// collider.
			GameObject knife = Instantiate( Resources.Load("Weapon/Weapon-kitchen_knife"), new Vector3(-1.4f, 26.7f, 25f), Quaternion.Euler(new Vector3(   72.5f, 0, -90f))) as GameObject;
			// Only the z size and z centre of the knife's box are set to 1; x and y are kept.
			knife.GetComponent<BoxCollider>().size = new Vector3(knife.GetComponent<BoxCollider>().size.x, knife.GetComponent<BoxCollider>().size.y, 1);
			knife.GetComponent<BoxCollider>().center = new Vector3(knife.GetComponent<BoxCollider>().center.x, knife.GetComponent<BoxCollider>().center.y, 1);
			
			Instantiate( Resources.Load("Weapon/Weapon-axe"), new Vector3(12.86f, 1.82f, 101.64f), Quaternion.Euler(new Vector3(   -65, -90f, -176.24f)));
			GameObject katana = Instantiate( Resources.Load("Weapon/Weapon-katana"), new Vector3(4.34f, 14.68f, -23.47f), Quaternion.Euler(new Vector3(   -4.17f, 0, 92.78f))) as GameObject;
			katana.GetComponent<BoxCollider>().size = new Vector3(2, katana.GetComponent<BoxCollider>().size.y, katana.GetComponent<BoxCollider>().size.z);
			GameObject screwdriver = Instantiate( Resources.Load("Weapon/Weapon-screwdriver"), new Vector3(0.09f, 14.082f, 7.497f), Quaternion.Euler(new Vector3(   0, 90, 90))) as GameObject;
			screwdriver.GetComponent<BoxCollider>().size = new Vector3(1, screwdriver.GetComponent<BoxCollider>().size.y, screwdriver.GetComponent<BoxCollider>().size.z);
			Instantiate( Resources.Load("Weapon/Weapon-hummer"), new Vector3(7.52f, 12.65f, 41.5f), Quaternion.Euler(new Vector3(   0, 0, 168)));
		}
		NurseRandomStockings();
	}

	public static void NurseRandomStockings()
	{
		int id = 20;
		NpcController nurse = Quest.FindNpcById(id);
		NpcMeta meta = nurse.npcMeta;
		// NPC id 20. The integer Random.Range excludes its upper bound, so legs is 9 to 12.
		// ApplyAppearance then shows the change.
		meta.legs = Random.Range(9, 13);
		nurse.CurrentAppearance.ApplyAppearance(meta);
	}

	public static void SetupDayLight()
	{
		if(Account.Visual_Settings == Account.VisualSettings.low) {
			RenderSettings.ambientIntensity = 1;
			Light lightDay = GameObject.Find("PC Directional 3 lights GIs").GetComponent<Light>();

			foreach(Light l in lightDay.gameObject.GetComponentsInChildren<Light>())
			{
				l.enabled = false;
			}

			lightDay.intensity = 1;
			lightDay.enabled = true;
		}
	}

	public static void SetupNightLight()
	{
		// Night ambient is 0.5 on low settings and 1 on all others.
		if(Account.Visual_Settings == Account.VisualSettings.low) {
			RenderSettings.ambientIntensity = 0.5f;
		} else {
			RenderSettings.ambientIntensity = 1;
		}
	}
}
