/*
 * Sets up level 9 from the recorded witnesses and a full weapon set. Awake swaps up to three talk
 * circles, depending on which witness ids are present. It also turns off two principal circles
 * once four or more witnesses are recorded. Start sets ambient intensity to 0.7 and spawns every
 * weapon, including the screwdriver and hammer, with no LevelsPassed check. It then randomizes the
 * nurse with its own NurseRandomStockings and mutes one exterior portal when the cutscene screen
 * closes.
 */
using UnityEngine;

public class InitLevel9 : MonoBehaviour
{

    void Awake()
    {
        int ANGELINA = 2;
        int MariaAntonella = 5;
        int PRESIDENT = 4;
        int EMPLOYEE1Id = 6;
        int ERIKO = 9;
        int EmpleadoApagaFuegoID = 10;

        // Each pair of ids maps to one circle name, and the checks are independent. A save with
        // witnesses from several pairs therefore swaps several circles.
        if (Account.WitnessIds.Contains(ANGELINA) || Account.WitnessIds.Contains(MariaAntonella))
        {
            InitLevel3.SwapTalkCircleForWitness("Talk-Circle_id2"); // angelina
        }
        if (Account.WitnessIds.Contains(PRESIDENT) || Account.WitnessIds.Contains(EMPLOYEE1Id))
        {
            InitLevel3.SwapTalkCircleForWitness("Talk-Circle_id1");
        }
        //  voces de los de arriba:
        if (Account.WitnessIds.Contains(ERIKO) || Account.WitnessIds.Contains(EmpleadoApagaFuegoID))
        {
            InitLevel3.SwapTalkCircleForWitness("Talk-Circle_Roof_id2");
        }
        // Counts the entries in WitnessIds whatever the ids are. With ids 2, 4, 9 and 11, all
        // three swaps above run and both principal circles are switched off.
        if (Account.WitnessIds.Count >= 4) // si ya escucho secretos
        {
            InitLevel3.SwapTalkCircleForWitness("Talk-Circle_principal_id1", false);  //  Apaga
            InitLevel3.SwapTalkCircleForWitness("Talk-Circle_principal_id3", false);
        }
    }


    void Start()
    {
        RenderSettings.ambientIntensity = .7f;

        // The shovel's position and rotation differ from levels 7 and 8; every other weapon pose
        // matches theirs.
        Instantiate((GameObject)Resources.Load("Weapon/Weapon-shovel"), new Vector3(-107.72f, 1.84f, -72.89f), Quaternion.Euler(new Vector3(11f, -90f, -180f)));
        Instantiate((GameObject)Resources.Load("Weapon/Weapon-bat"), new Vector3(-127.22f, -4.298f, 61.956f), Quaternion.Euler(new Vector3(56.5621f, -180f, -180f)));
        Instantiate((GameObject)Resources.Load("Weapon/Weapon-crowbar"), new Vector3(-7.29f, 36.42f, -1.51f), Quaternion.Euler(new Vector3(0f, 0, 26f)));
        GameObject knife = Instantiate((GameObject)Resources.Load("Weapon/Weapon-kitchen_knife"), new Vector3(-1.4f, 26.7f, 25f), Quaternion.Euler(new Vector3(72.5f, 0f, -90f))) as GameObject;

        knife.GetComponent<BoxCollider>().size = new Vector3(knife.GetComponent<BoxCollider>().size.x, knife.GetComponent<BoxCollider>().size.y, 1);
        knife.GetComponent<BoxCollider>().center = new Vector3(knife.GetComponent<BoxCollider>().center.x, knife.GetComponent<BoxCollider>().center.y, 1);

        Instantiate((GameObject)Resources.Load("Weapon/Weapon-axe"), new Vector3(12.86f, 1.82f, 101.64f), Quaternion.Euler(new Vector3(-65f, -90f, -176.24f)));
        GameObject katana = Instantiate((GameObject)Resources.Load("Weapon/Weapon-katana"), new Vector3(4.34f, 14.68f, -23.47f), Quaternion.Euler(new Vector3(-4.17f, 0f, 92.78f))) as GameObject;
        katana.GetComponent<BoxCollider>().size = new Vector3(2f, katana.GetComponent<BoxCollider>().size.y, katana.GetComponent<BoxCollider>().size.z);

        GameObject screwdriver = Instantiate((GameObject)Resources.Load("Weapon/Weapon-screwdriver"), new Vector3(0.09f, 14.082f, 7.497f), Quaternion.Euler(new Vector3(0f, 90f, 90f))) as GameObject;
        screwdriver.GetComponent<BoxCollider>().size = new Vector3(1f, screwdriver.GetComponent<BoxCollider>().size.y, screwdriver.GetComponent<BoxCollider>().size.z);

        Instantiate((GameObject)Resources.Load("Weapon/Weapon-hummer"), new Vector3(7.52f, 12.65f, 41.5f), Quaternion.Euler(new Vector3(0f, 0f, 168f)));

        NurseRandomStockings();

        GameObject.FindWithTag("CutSceneScreen").GetComponent<CutSceneScreen>().OnCloseScreen += DisableAmbientSFXsOnExteriorPortals;
    }

    public static void NurseRandomStockings()
    {
        int NURSE_ID = 20;
        NpcController npc = Quest.FindNpcById(NURSE_ID);
        NpcMeta meta = npc.npcMeta;
        // Same range as level 7: legs becomes 9 to 12, since the integer Random.Range excludes 13.
        meta.legs = UnityEngine.Random.Range(9, 13);
        npc.CurrentAppearance.ApplyAppearance(meta);
    }

    /// <summary>
    /// Unlike level 8, only the Floor-1 portal is muted here, and the roof portal keeps its volume.
    /// </summary>
    void DisableAmbientSFXsOnExteriorPortals()
    {
        this.StartCoroutine(Actions.DelayCall(() =>
        {
            SoundTweenPortal portalSfx = GameObject.Find("DoorPortal Floor-1 (0)").GetComponent<SoundTweenPortal>(); portalSfx.value = 0; portalSfx.ApplyVolume();
        }, 0));

    }

    /// <summary>
    /// Does the same single-portal muting at once, with no coroutine.
    /// </summary>
    private static void DisableAmbientSFXsOnExteriorPortalsStatic()
    {
        SoundTweenPortal portalSfx = GameObject.Find("DoorPortal Floor-1 (0)").GetComponent<SoundTweenPortal>();
        portalSfx.value = 0; portalSfx.ApplyVolume();
    }
}
