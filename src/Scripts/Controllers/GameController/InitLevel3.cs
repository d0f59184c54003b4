/*
 * Sets up the third level. Awake runs before any Start and, for each pair of witness ids found in
 * Account.WitnessIds, replaces a named talk circle with its "-witness" counterpart. Start places
 * weapons, five of them only once LevelsPassed reaches levelsQuantity. It then wires the Target
 * NPC to two player events and to day-schedule changes. The target says a one-time line when the
 * player is near during lessons or after lessons, and another one-time line when the player digs a
 * grave. Its dialog replies swap between two sets by schedule.
 */
using UnityEngine;
using System;

public class InitLevel3 : MonoBehaviour {
	
    /// <summary>
    /// Set once the grave-digging line is spoken, so the target says it only once per level load;
    /// flagSenpaiNear does the same for the proximity line.
    /// </summary>
    bool flagDigGrave = false;
    bool flagSenpaiNear = false;
    NpcController target;
    
    /// <summary>
    /// Destroy is deferred until the end of the frame, so the old object is renamed first. A later
    /// Find by the original name, even in the same frame, then returns the witness object, not the
    /// dying one. The witness object drops its suffix, e.g. "Talk-Circle_id1-witness" becomes
    /// "Talk-Circle_id1". If either Find returns null, this method throws.
    /// </summary>
    public static void SwapTalkCircleForWitness(string name, bool changeColor = true) {
        GameObject usableGo = GameObject.Find(name);
		usableGo.name += '_';
		Destroy(usableGo);
		GameObject witnessGo = GameObject.Find(name + "-witness");
		witnessGo.name = witnessGo.name.Substring(0,witnessGo.name.IndexOf("-witness"));
		if (changeColor) witnessGo.GetComponent<UsableTalkCircleAdvanced>().speechBubbleColor = SpeechBubble.red;
    }

    void Awake()
    {
        if (Account.WitnessIds.Contains(3) || Account.WitnessIds.Contains(7))
        {
            SwapTalkCircleForWitness("Talk-Circle_id1");
        }
        if (Account.WitnessIds.Contains(4) || Account.WitnessIds.Contains(6))
        {
            SwapTalkCircleForWitness("Talk-Circle_id5");
        }
        if (Account.WitnessIds.Contains(9) || Account.WitnessIds.Contains(10))
        {
            SwapTalkCircleForWitness("Talk-Circle_Roof_id2");
        }
    }

	// Use this for initialization
	void Start () {
		RenderSettings.ambientIntensity = 0.7f;
		
        Instantiate(Resources.Load("Weapon/Weapon-shovel"), new Vector3(-41.978f, 1.698f, -22.213f), Quaternion.Euler(new Vector3(30f, 44f, -180f)));

		Instantiate (Resources.Load("Weapon/Weapon-crowbar"), new Vector3(-7.29f, 36.42f, -1.51f), Quaternion.Euler(new Vector3(0f, 0f, 26f)));
		
		GameObject kitchenKnife = Instantiate(Resources.Load("Weapon/Weapon-kitchen_knife"), new Vector3(-1.4f, 26.7f, 25f), Quaternion.Euler(new Vector3(72.5f, 0f, -90f))) as GameObject;
		kitchenKnife.GetComponent<BoxCollider>().size = new Vector3(kitchenKnife.GetComponent<BoxCollider>().size.x, kitchenKnife.GetComponent<BoxCollider>().size.y, 1);
		kitchenKnife.GetComponent<BoxCollider>().center = new Vector3(kitchenKnife.GetComponent<BoxCollider>().center.x, kitchenKnife.GetComponent<BoxCollider>().center.y, 1);
		if (Account.LevelsPassed >= GameController.levelsQuantity) {
			Instantiate (Resources.Load("Weapon/Weapon-bat"), new Vector3(-127.22f, -4.298f, 61.956f), Quaternion.Euler(new Vector3(56.5621f, -180f, -180f)));
			Instantiate (Resources.Load("Weapon/Weapon-axe"), new Vector3(12.86f, 1.82f, 101.64f), Quaternion.Euler(new Vector3(-65f, -90f, -176.24f)));
			GameObject katana = Instantiate(Resources.Load("Weapon/Weapon-katana"), new Vector3(4.34f, 14.68f, -23.47f), Quaternion.Euler(new Vector3(-4.17f, 0f, 92.78f))) as GameObject;
			katana.GetComponent<BoxCollider>().size = new Vector3(2, katana.GetComponent<BoxCollider>().size.y, katana.GetComponent<BoxCollider>().size.z);
			GameObject screwdriver = Instantiate(Resources.Load("Weapon/Weapon-screwdriver"), new Vector3(0.09f, 14.082f, 7.497f), Quaternion.Euler(new Vector3(0f, 90f, 90f))) as GameObject;
			screwdriver.GetComponent<BoxCollider>().size = new Vector3(1, screwdriver.GetComponent<BoxCollider>().size.y, screwdriver.GetComponent<BoxCollider>().size.z);
			Instantiate (Resources.Load("Weapon/Weapon-hummer"), new Vector3(7.52f, 12.65f, 41.5f), Quaternion.Euler(new Vector3(0f, 0f, 168f)));
		}
		
		// The handler reads the target field when the event fires, not now, so it relies on target
		// being assigned further down before the player raises the event. The line needs a living
		// target and the lessons or afterLessons schedule; the flag is set only when the line is
		// actually spoken.
		GameObject.FindWithTag("Player").GetComponent<PlayerController>().OnSenpaiNear += (isSenpaiNear)=>{
			if (target.IsAlive && isSenpaiNear && !flagSenpaiNear) {
				var gameController = GameController.Instance();
				if (gameController.GetShedule () == GameController.DaySchedule.lessons || gameController.GetShedule () == GameController.DaySchedule.afterLessons) {
					flagSenpaiNear = true;
					target.Talk("ui.quest.2.4", SpeechBubble.white);
				}
			}
		};
		GameObject.FindWithTag("Player").GetComponent<PlayerController>().OnDigGrave += ()=>{
			if (target.IsAlive && !flagDigGrave) {
				flagDigGrave = true;
				target.Talk("ui.quest.2.5", SpeechBubble.white);
			}
		};
		
		// Default replies are set here and restored at timeGoHome.
		target = GameObject.FindWithTag("Target").GetComponent<NpcController>();
		target.npcMeta.dialogReplies = new string[3]{"ui.dialogreplies.68", "ui.dialogreplies.69", "ui.dialogreplies.70"};
		// Only afterLessons and timeGoHome change the replies; any other schedule leaves whichever
		// set was last assigned.
		GameController.Instance().OnDayScheduleChanged += (daySchedule)=>{
			if (daySchedule == GameController.DaySchedule.afterLessons)
            {
                target.npcMeta.dialogReplies = new string[3] { "ui.dialogreplies.71", "ui.dialogreplies.72", "ui.dialogreplies.73" };
            }
            else if (daySchedule == GameController.DaySchedule.timeGoHome)
            {
				target.npcMeta.dialogReplies = new string[]{"ui.dialogreplies.68", "ui.dialogreplies.69", "ui.dialogreplies.70"};
            }
        };
        InitLevel1.NurseRandomStockings();
    }

    
}
