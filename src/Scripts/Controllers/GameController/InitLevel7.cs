/*
 * Prepares level 7's scene. Awake swaps the roof talk circle when witness id 9 or 10 is recorded.
 * Start dims ambient light to 0.7, spawns weapon prefabs from Resources at fixed poses and adds
 * two more once every level has been passed. It then randomizes the nurse's stockings. Unity runs
 * Awake before Start, so the talk circle is settled before the weapons appear.
 */
using UnityEngine;

public class InitLevel7 : MonoBehaviour
{
    void Awake()
    {
        int ERIKO = 9;
        int EmpleadoApagaFuegoID = 10;
        if (Account.WitnessIds.Contains(ERIKO) || Account.WitnessIds.Contains(EmpleadoApagaFuegoID))
        {
            InitLevel3.SwapTalkCircleForWitness("Talk-Circle_Roof_id2");
        }
    }


    void Start()
    {
        RenderSettings.ambientIntensity = .7f;

        Instantiate((GameObject)Resources.Load("Weapon/Weapon-shovel"), new Vector3(-80.52f, 1.88f, -25.24f), Quaternion.Euler(new Vector3(11f, -87.4f, -176)));
        Instantiate((GameObject)Resources.Load("Weapon/Weapon-bat"), new Vector3(-127.22f, -4.298f, 61.956f), Quaternion.Euler(new Vector3(56.5621f, -180f, -180f)));
        Instantiate((GameObject)Resources.Load("Weapon/Weapon-crowbar"), new Vector3(-7.29f, 36.42f, -1.51f), Quaternion.Euler(new Vector3(0f, 0, 26f)));
        GameObject knife = Instantiate((GameObject)Resources.Load("Weapon/Weapon-kitchen_knife"), new Vector3(-1.4f, 26.7f, 25f), Quaternion.Euler(new Vector3(72.5f, 0f, -90f))) as GameObject;

        // Keeps the x and y of the knife's box collider and sets its depth and z offset to 1.
        knife.GetComponent<BoxCollider>().size = new Vector3(knife.GetComponent<BoxCollider>().size.x, knife.GetComponent<BoxCollider>().size.y, 1);
        knife.GetComponent<BoxCollider>().center = new Vector3(knife.GetComponent<BoxCollider>().center.x, knife.GetComponent<BoxCollider>().center.y, 1);

        Instantiate((GameObject)Resources.Load("Weapon/Weapon-axe"), new Vector3(12.86f, 1.82f, 101.64f), Quaternion.Euler(new Vector3(-65f, -90f, -176.24f)));
        GameObject katana = Instantiate((GameObject)Resources.Load("Weapon/Weapon-katana"), new Vector3(4.34f, 14.68f, -23.47f), Quaternion.Euler(new Vector3(-4.17f, 0f, 92.78f))) as GameObject;
        // Widens the katana collider to 3 on x; levels 8 and 9 use 2.
        katana.GetComponent<BoxCollider>().size = new Vector3(3f, katana.GetComponent<BoxCollider>().size.y, katana.GetComponent<BoxCollider>().size.z);

        // The screwdriver and Weapon-hummer prefabs appear only once LevelsPassed reaches
        // GameController.levelsQuantity.
        if (Account.LevelsPassed >= GameController.levelsQuantity)
        {

            GameObject screwdriver = Instantiate((GameObject)Resources.Load("Weapon/Weapon-screwdriver"), new Vector3(0.09f, 14.082f, 7.497f), Quaternion.Euler(new Vector3(0f, 90f, 90f))) as GameObject;
            screwdriver.GetComponent<BoxCollider>().size = new Vector3(1f, screwdriver.GetComponent<BoxCollider>().size.y, screwdriver.GetComponent<BoxCollider>().size.z);
            Instantiate((GameObject)Resources.Load("Weapon/Weapon-hummer"), new Vector3(7.52f, 12.65f, 41.5f), Quaternion.Euler(new Vector3(0f, 0f, 168f)));
        }

        NurseRandomStockings();
    }

    /// <summary>
    /// Looks up the NPC with id 20, changes its legs value and reapplies its appearance from the
    /// edited meta.
    /// </summary>
    public static void NurseRandomStockings()
    {
        int NURSE_ID = 20;
        NpcController npc = Quest.FindNpcById(NURSE_ID);
        NpcMeta meta = npc.npcMeta;
        // Integer Random.Range excludes its upper bound, so legs becomes one of 9, 10, 11 or 12.
        meta.legs = UnityEngine.Random.Range(9, 13);
        npc.CurrentAppearance.ApplyAppearance(meta);
    }
}
