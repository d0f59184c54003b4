/*
 * Sets up the fifth level. Awake swaps two talk circles for their witness versions. Start places
 * weapons, three of them only once LevelsPassed reaches levelsQuantity, and gives every
 * Target-tagged NPC the Teacher's AI animator controller. A coroutine polls the game clock once
 * per second. Once timeSinceDayStart reaches RAIN_TIME, it turns the rain on after 5 s and fades
 * the directional light to black over 5 s.
 */
using UnityEngine;
using System.Collections;

public class InitLevel5 : MonoBehaviour {

     /// <summary>
     /// Compared with GameController.timeSinceDayStart; the rain starts on the first poll where
     /// that value is at least this.
     /// </summary>
     int RAIN_TIME = 244;
    
    GameObject rain;
    GameController gameController;

    void Awake() {
        if (Account.WitnessIds.Contains(3) || Account.WitnessIds.Contains(7))
        {
            // changeColor is false here, so this circle keeps its speech bubble color while the
            // roof circle below turns red.
            InitLevel3.SwapTalkCircleForWitness("Talk-Circle_id1", false);
        }
        if (Account.WitnessIds.Contains(9) || Account.WitnessIds.Contains(10))
        {
            InitLevel3.SwapTalkCircleForWitness("Talk-Circle_Roof_id2");
        }
    }

	void Start () {
		RenderSettings.ambientIntensity = 0.7f;
		
        Instantiate(Resources.Load("Weapon/Weapon-shovel"), new Vector3(-273f, 3.22f, -31.54f), Quaternion.Euler(new Vector3(11f, 171f, -176f)));

		Instantiate (Resources.Load("Weapon/Weapon-bat"), new Vector3(-127.22f, -4.298f, 61.956f), Quaternion.Euler(new Vector3(56.5621f, -180f, -180f)));
		Instantiate (Resources.Load("Weapon/Weapon-crowbar"), new Vector3(-7.29f, 36.42f, -1.51f), Quaternion.Euler(new Vector3(0f, 0f, 26f)));
		
		GameObject kitchenKnife = Instantiate(Resources.Load("Weapon/Weapon-kitchen_knife"), new Vector3(-1.4f, 26.7f, 25f), Quaternion.Euler(new Vector3(72.5f, 0f, -90f))) as GameObject;
		kitchenKnife.GetComponent<BoxCollider>().size = new Vector3(kitchenKnife.GetComponent<BoxCollider>().size.x, kitchenKnife.GetComponent<BoxCollider>().size.y, 1);
		kitchenKnife.GetComponent<BoxCollider>().center = new Vector3(kitchenKnife.GetComponent<BoxCollider>().center.x, kitchenKnife.GetComponent<BoxCollider>().center.y, 1);
		
		GameObject katana = Instantiate(Resources.Load("Weapon/Weapon-katana"), new Vector3(4.34f, 14.68f, -23.47f), Quaternion.Euler(new Vector3(-4.17f, 0f, 92.78f))) as GameObject;
		katana.GetComponent<BoxCollider>().size = new Vector3(3.0f, katana.GetComponent<BoxCollider>().size.y, katana.GetComponent<BoxCollider>().size.z);
		
		if (Account.LevelsPassed >= GameController.levelsQuantity) {
			Instantiate (Resources.Load("Weapon/Weapon-axe"), new Vector3(12.86f, 1.82f, 101.64f), Quaternion.Euler(new Vector3(-65f, -90f, -176.24f)));
			GameObject screwdriver = Instantiate(Resources.Load("Weapon/Weapon-screwdriver"), new Vector3(0.09f, 14.082f, 7.497f), Quaternion.Euler(new Vector3(0f, 90f, 90f))) as GameObject;
			screwdriver.GetComponent<BoxCollider>().size = new Vector3(1, screwdriver.GetComponent<BoxCollider>().size.y, screwdriver.GetComponent<BoxCollider>().size.z);
			Instantiate (Resources.Load("Weapon/Weapon-hummer"), new Vector3(7.52f, 12.65f, 41.5f), Quaternion.Euler(new Vector3(0f, 0f, 168f)));
		}
		
		gameController = GameController.Instance();
		// GameObject.Find only finds active objects, so the rain is found before being
		// deactivated, and the field keeps the reference for StartRain to reactivate it.
		rain = GameObject.Find("DAX_Rain_Storm(waves)(mobile)");
		rain.SetActive(false);
		
		StartCoroutine(StartRain());
		//NPC init night animator controller
		var targets = GameObject.FindGameObjectsWithTag("Target");
		foreach (var target in targets)
		{
			var animator = target.GetComponent<NpcController>().GetAiStates();
			// The controller is cleared now and reassigned through DelayCall; the Teacher's
			// controller is looked up when that delayed call runs, not here. animator is declared
			// inside the loop, so each lambda holds its own NPC's component.
			animator.runtimeAnimatorController = null;
			StartCoroutine(Actions.DelayCall(()=>animator.runtimeAnimatorController =
			                                 GameObject.FindGameObjectWithTag("Teacher").GetComponent<NpcController>().CurrentAppearance.aiController, 0f));
			
		}


        InitLevel1.NurseRandomStockings();
	}

	IEnumerator StartRain() {
		var canUpdate = true;
		while (canUpdate) {
			// With one-second polling, the rain can begin up to a second after RAIN_TIME. After
			// canUpdate turns false, the loop still waits one more second before the coroutine
			// ends.
			if (gameController.timeSinceDayStart >= RAIN_TIME) {
				canUpdate = false;
				StartCoroutine(Actions.DelayCall(()=>rain.SetActive(true), 5f));
				
				GameObject light = GameObject.Find("Directional light");
				// The tween starts from the light's current color; this branch runs once, since
				// the loop stops after it.
				var tween = light.AddComponent<TweenColor>();
				tween.from = light.GetComponent<Light>().color;
				tween.to = new Color(0f,0f,0f);
				tween.duration = 5f;
				tween.PlayForward();
			}
			yield return new WaitForSeconds(1);
		}
	}
}
