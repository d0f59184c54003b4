/*
 * Sets up the second level when its scene starts. It dims ambient light, calls Use twice on one
 * named grave and places the shovel and crowbar. Five more weapons are placed only once
 * Account.LevelsPassed has reached GameController.levelsQuantity. It then picks one of three
 * kissing spots at random, writes it into the first schedule entry of both NPC 12 and NPC 8, and
 * teleports both onto it, so the pair share the same random spot. Finally it hooks the cut-scene
 * close to switch the sound mood and calls InitLevel1.NurseRandomStockings.
 */
using UnityEngine;
using System;

public class InitLevel2 : MonoBehaviour {
	// Use this for initialization
	void Start () {
		RenderSettings.ambientIntensity = 0.4f;
		
		//Prepare graveyard
		Grave grave = GameObject.Find("grave_02 (2)").GetComponent<Grave>();
		// The grave is looked up by its exact scene name; if that object is renamed, Find returns
		// null and this line throws.
		grave.Use();
		grave.Use();
		
		Instantiate (Resources.Load("Weapon/Weapon-shovel"), new Vector3(39.77f, 3.04f, -105.95f), Quaternion.Euler(new Vector3(11.1458f, 171.2415f, -176.2416f)));

		Instantiate (Resources.Load("Weapon/Weapon-crowbar"), new Vector3(-7.29f, 36.42f, -1.51f), Quaternion.Euler(new Vector3(0f, 0f, 26f)));
		if (Account.LevelsPassed >= GameController.levelsQuantity) {
			Instantiate (Resources.Load("Weapon/Weapon-bat"), new Vector3(-127.22f, -4.298f, 61.956f), Quaternion.Euler(new Vector3(56.5621f, -180f, -180f)));
			GameObject kitchenKnife = Instantiate(Resources.Load("Weapon/Weapon-kitchen_knife"), new Vector3(-1.4f, 26.7f, 25f), Quaternion.Euler(new Vector3(72.5f, 0f, -90f))) as GameObject;
			// Only the z component of the knife collider's size and center is replaced with 1; x
			// and y are carried over from the prefab.
			kitchenKnife.GetComponent<BoxCollider>().size = new Vector3(kitchenKnife.GetComponent<BoxCollider>().size.x, kitchenKnife.GetComponent<BoxCollider>().size.y, 1f);
			kitchenKnife.GetComponent<BoxCollider>().center = new Vector3(kitchenKnife.GetComponent<BoxCollider>().center.x, kitchenKnife.GetComponent<BoxCollider>().center.y, 1f);
			Instantiate (Resources.Load("Weapon/Weapon-axe"), new Vector3(12.86f, 1.82f, 101.64f), Quaternion.Euler(new Vector3(-65f, -90f, -176.24f)));
			GameObject katana = Instantiate(Resources.Load("Weapon/Weapon-katana"), new Vector3(4.34f, 14.68f, -23.47f), Quaternion.Euler(new Vector3(-4.17f, 0f, 92.78f))) as GameObject;
			katana.GetComponent<BoxCollider>().size = new Vector3(2f, katana.GetComponent<BoxCollider>().size.y, katana.GetComponent<BoxCollider>().size.z);
			GameObject screwdriver = Instantiate(Resources.Load("Weapon/Weapon-screwdriver"), new Vector3(0.09f, 14.082f, 7.497f), Quaternion.Euler(new Vector3(0f, 90f, 90f))) as GameObject;
			screwdriver.GetComponent<BoxCollider>().size = new Vector3(1f, screwdriver.GetComponent<BoxCollider>().size.y, screwdriver.GetComponent<BoxCollider>().size.z);
			Instantiate (Resources.Load("Weapon/Weapon-hummer"), new Vector3(7.52f, 12.65f, 41.5f), Quaternion.Euler(new Vector3(0f, 0f, 168f)));
		}
		
		
		//Fixing of robot script
		string usableObjectName = String.Format("KissingSpot_id{0}",UnityEngine.Random.Range(1,4));

		// Random.Range with integers excludes the upper bound, so the spot name is
		// KissingSpot_id1, _id2 or _id3. The same name goes into entry 0 of both NPCs' schedules.
		int robotNPCId = 12;
		int robotTimeIndex = 0;
		var robotNPC = Quest.FindNpcById(robotNPCId);
		robotNPC.usableObjectsByNPC[robotTimeIndex].usableObject = usableObjectName;
		// The changed entry is re-applied right away only if entry 0 is the NPC's current one.
		if (robotNPC.CurrenUsableObjectIndex == robotTimeIndex) robotNPC.SetUsableObject();
		

		int boyNPCId = 8;
		int boyTimeIndex = 0;
		var boyNPC = Quest.FindNpcById(boyNPCId);
		boyNPC.usableObjectsByNPC[boyTimeIndex].usableObject = usableObjectName;
        if (boyNPC.CurrenUsableObjectIndex == boyTimeIndex) boyNPC.SetUsableObject();

        // The agents are switched off while the transforms are moved and back on afterwards, so
        // each agent starts from the spot instead of holding the NPC at its old navmesh position.
        boyNPC.navMeshAgent.enabled = false;
        robotNPC.navMeshAgent.enabled = false;
        boyNPC.transform.position = GameObject.Find(usableObjectName).transform.position;
        robotNPC.transform.position = GameObject.Find(usableObjectName).transform.position;
        boyNPC.navMeshAgent.enabled = true;
        robotNPC.navMeshAgent.enabled = true;
        
        GameObject.FindWithTag("CutSceneScreen").GetComponent<CutSceneScreen>().OnCloseScreen += ()=> { SoundController.Instance.SetMood(SoundController.SoundMood.nightmareTheme, true ); };
        InitLevel1.NurseRandomStockings();
	}
}
