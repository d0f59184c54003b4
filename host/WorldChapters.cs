// The chapter prefabs: "Quests/Level{n}/..." (one object tagged Quests with the chapter's InitLevelN, its
// ConditionsController, the confession to senpai on school chapters and the chapter's quests) and
// "LevelObjects/Level{n}/..." (objects only one chapter uses). GameController instantiates them at start.
using UnityEngine;

public static partial class World
{
    static class Chapters
    {
        public static void Register()
        {
            for (int level = 0; level <= GameController.LEVELS_QUANTITY; level++)
            {
                int n = level;
                Resources.RegisterPrefab("Quests/Level" + n + "/Quests", () => BuildQuests(n));
            }
            Resources.RegisterPrefab("LevelObjects/Level4/Nightmare2", BuildNightmare2Objects);
            Resources.RegisterPrefab("LevelObjects/Level5/Rain", BuildRain);
            Resources.RegisterPrefab("LevelObjects/Level2/EastereggChair", BuildEastereggChair);
        }

        // chapters: 0 home; odd = school days (kill the rival, hide the body, confess);
        // even = nightmares (2 and 4: kill the target, 6: kiss the right girl as the boy, 8: the bride)
        static GameObject BuildQuests(int level)
        {
            GameObject go = new GameObject("Quests");
            go.tag = Tags.Quests;
            switch (level)
            {
                case 0:
                    go.AddComponent<InitLevel0>();
                    go.AddComponent<ConditionsControllerHome>();
                    break;
                case 1:
                    go.AddComponent<InitLevel1>();
                    KillTarget(go, 1);
                    go.AddComponent<ConfessChapter1>();
                    go.AddComponent<QuestDistractEriko>();
                    Tutorial(go);
                    break;
                case 2:
                    go.AddComponent<InitLevel2>();
                    go.AddComponent<ConditionsControllerNightmare1>().targetID = 8;
                    break;
                case 3:
                    go.AddComponent<InitLevel3>();
                    KillTarget(go, 1);
                    go.AddComponent<ConfessChapter2>();
                    go.AddComponent<QuestMakeFollow>();
                    break;
                case 4:
                    go.AddComponent<InitLevel4>();
                    go.AddComponent<ConditionsControllerNightmare1>().targetID = 8;
                    break;
                case 5:
                    go.AddComponent<InitLevel5>();
                    KillTarget(go, 2);
                    go.AddComponent<ConfessChapter3>();
                    break;
                case 6:
                    go.AddComponent<InitLevel6>().malePlayerController = Body.Graph("PlayerMale");
                    go.AddComponent<ConditionsControllerNightmare3>().targetID = 0;
                    go.AddComponent<QuestKiss>();
                    break;
                case 7:
                    go.AddComponent<InitLevel7>();
                    KillTarget(go, 1);
                    go.AddComponent<ConfessChapter4>();
                    break;
                case 8:
                    go.AddComponent<InitLevel8>();
                    go.AddComponent<ConditionsControllerNightmare4>().targetID = 19;
                    break;
                case 9:
                    go.AddComponent<InitLevel9>();
                    KillTarget(go, 1);
                    go.AddComponent<ConfessChapter5>();
                    break;
            }
            return go;
        }

        static void KillTarget(GameObject go, int targets)
        {
            go.AddComponent<ConditionsControllerKillTarget>().targetsCount = targets;
        }

        // chapter 1 is the tutorial: a hint for the current step now and then
        static void Tutorial(GameObject go)
        {
            TutorialController t = go.AddComponent<TutorialController>();
            t.DELAY = 45;
            System.Array states = System.Enum.GetValues(typeof(TutorialController.TutorialState));
            t.hints = new TutorialHintAndTime[states.Length];
            for (int i = 0; i < states.Length; i++)
            {
                TutorialController.TutorialState s = (TutorialController.TutorialState)states.GetValue(i);
                t.hints[i] = new TutorialHintAndTime { state = s, timeSince = 0, timeTo = 100000, hintId = "ui.tutorial.hint." + s };
            }
        }

        // Nightmare 2 (chapter 4): the scene after picking the katana (camera places, where the teacher-player
        // and the victim stand) and the three places the victim may run to
        static GameObject BuildNightmare2Objects()
        {
            GameObject go = new GameObject("Nightmare2");
            // the katana lies by the gym (6.2, 0, 33.7): the victim stands there when she takes it; then
            // the dream cuts to the sports ground, the teacher facing the victim, far from the staff room
            Point("CameraAnchor-1", go, 2, 2.5f, 31, 60).localRotation = Quaternion.Euler(15, 60, 0);
            Point("VictimPosition1", go, 6.2f, 0, 36.5f, 180);
            Point("TeacherPosition", go, -40, 0, 44, 0);
            Point("VictimPosition2", go, -40, 0, 47, 180);
            Point("CameraAnchor-2", go, -43, 2.5f, 42, 35).localRotation = Quaternion.Euler(15, 35, 0);
            Point("CameraAnchor-3", go, -40, 3, 39, 0).localRotation = Quaternion.Euler(20, 0, 0);
            Point("RoofWaypoint", go, 0, Floors[3], 25);
            Point("StadiumWaypoint", go, -80, 0, 60);
            Point("GateWaypoint", go, 0, 0, -40);
            return go;
        }

        // Nightmare 1 (chapter 2): a chair rocking by itself in the empty classroom, creaking, until the
        // player comes close (Level2EastereggChair)
        static GameObject BuildEastereggChair()
        {
            GameObject go = new GameObject("EastereggChair");
            go.transform.position = new Vector3(-8, 0, 16);
            Box(go, 3, 3, 3);
            Level2EastereggChair egg = go.AddComponent<Level2EastereggChair>();
            egg.chair = Node("chair", go, 0, 0, 0.8f);
            TweenRotation rock = egg.chair.AddComponent<TweenRotation>();
            rock.from = new Vector3(-8, 0, 0);
            rock.to = new Vector3(8, 0, 0);
            rock.duration = 1.2f;
            rock.style = UITweener.Style.PingPong;
            SoundChild(go, "creak", "Sounds/ambient/chair_creak", true).Play();
            return go;
        }

        // Chapter 5's storm (InitLevel5 finds it, hides it, and switches it on late in the day). The rain
        // controller follows the player and lends its sound to the door portals (RainFollowPlayer); it wakes
        // up once the player is there. Under a roof (layer Roof) the rain over her stops.
        static GameObject BuildRain()
        {
            GameObject go = new GameObject("Rain");
            GameObject controller = Inactive(Node("RainController", go, 0, 0, 0));
            go.AddComponent<WorldActivateOnStart>().target = controller;
            RainFollowPlayer follow = controller.AddComponent<RainFollowPlayer>();
            SoundChild(controller, "RainSound", "Sounds/ambient/rain", true);
            GameObject storm = Node("DAX_Rain_Storm(waves)(mobile)", controller, 0, 0, 0);
            GameObject over = Node("RainOverPlayer", storm, 0, 0, 0);
            over.AddComponent<ParticleSystem>().Stop();
            over.AddComponent<WorldPlayOnEnable>();
            over.AddComponent<RainAutoEnable>();
            over.AddComponent<Rigidbody>().isKinematic = true;
            BoxCollider column = over.AddComponent<BoxCollider>();
            column.size = new Vector3(1, 40, 1);
            column.center = new Vector3(0, 21, 0);
            column.isTrigger = true;
            follow.rainOverPlayer = over;
            return go;
        }
    }
}

// Activates a child at the first frame (after GameController.Start has placed the player).
public class WorldActivateOnStart : MonoBehaviour
{
    public GameObject target;

    void Start()
    {
        if (target != null) target.SetActive(true);
    }
}

// A particle system that plays while its object is active (Unity's "play on awake").
public class WorldPlayOnEnable : MonoBehaviour
{
    void OnEnable()
    {
        ParticleSystem ps = GetComponent<ParticleSystem>();
        if (ps != null) ps.Play(true);
    }

    void OnDisable()
    {
        ParticleSystem ps = GetComponent<ParticleSystem>();
        if (ps != null) ps.Stop(true);
    }
}
