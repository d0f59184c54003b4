// The school scene (1): gate, main building (ground floor y 0, floors at y 12 and 24, roof at 36, joined by a
// stairwell), yard, graveyard, and everything the chapter scripts find by name or tag. NPCs come from the
// level data (GameController.LoadNPCs) and walk between the usable objects their schedules name.
using System.Collections.Generic;
using UnityEngine;

// Stairs of the stand-in school: walking into the zone takes the player to the landing of the next floor
// (the scenes have no stair meshes; units move on flat floors).
public class WorldStairs : MonoBehaviour
{
    public Transform exit;

    void OnTriggerEnter(Collider other)
    {
        if (other.tag != Tags.Player || exit == null) return;
        other.transform.position = exit.position;
        other.transform.rotation = exit.rotation;
        PlayerController player = other.GetComponent<PlayerController>();
        if (player != null) player.PrepareJoystickCamera();
    }
}

public static partial class World
{
    // the stairwell at the school's west wall: each floor's landing, and the flights' zones beside it
    // (to the north the one going up, to the south the one going down)
    internal const float StairsLandingX = -23, StairsX = -25, StairsZ = 2.2f;

    static class School
    {
        public static readonly Vector3[] Waypoints =
        {
            new Vector3(0, 0, -40), new Vector3(28, 0, 0), new Vector3(-28, 0, 10), new Vector3(0, 0, 40),
            new Vector3(30, 0, -95), new Vector3(-20, 0, -30)
        };

        public static void Build()
        {
            BuildTouchCamera();
            Node("CameraStartPos", null, 0, 8, -48).transform.rotation = Quaternion.Euler(25, 0, 0);
            Node("PlayerSpawnPosition", null, 0, 0, -45, 0, "PlayerSpawnPosition");
            Lights();

            GameObject sound = Node("LevelSound", null, 0, 0, 0);
            LevelSound ls = sound.AddComponent<LevelSound>();
            ls.corridorLoud = Clip("Sounds/ambient/corridor_loud");
            ls.corridorEmpty = Clip("Sounds/ambient/corridor_empty");
            ls.yardNight = Clip("Sounds/ambient/yard_night");
            ls.corridor = SoundChild(sound, "Corridor", "Sounds/ambient/corridor_loud", true);
            ls.schoolBell = SoundChild(sound, "SchoolBell", "Sounds/ambient/school_bell");
            ls.yard = SoundChild(sound, "Yard", "Sounds/ambient/yard_day", true);

            Building();
            Graveyard();
            Usables.Build();
        }

        static void Lights()
        {
            Lamp("Directional light", null, new Color(1f, 0.96f, 0.88f));
            Lamp("Mobile Directional light", null, new Color(0.964705f, 0.956862f, 0.894117f)).enabled = false;
            Light pc = Lamp("PC Directional 3 lights GIs", null, new Color(1f, 0.95f, 0.9f), 0.8f);
            Lamp("GI light 1", pc.gameObject, new Color(0.6f, 0.7f, 1f), 0.3f);
            Lamp("GI light 2", pc.gameObject, new Color(1f, 0.8f, 0.6f), 0.3f);
        }

        static void Building()
        {
            GameObject school = Node("School", null, 0, 0, 0);
            // the roof slab (layer Roof: the rain stops under it) and the floors (tag Floor: footsteps inside);
            // the floors and the roof's twin slab on layer AiVisualObstacles: NPCs do not see through them
            GameObject roof = Node("Roof", school, 0, Floors[3] - 0.5f, 5);
            roof.layer = (int)Layers.Roof;
            Box(roof, 60, 0.5f, 60, false);
            Box(Node("RoofSightBlock", roof, 0, 0, 0), 60, 0.5f, 60, false).gameObject.layer = Tags.AiVisualObstacles;
            for (int f = 0; f < 3; f++)
            {
                GameObject floor = Node("Floor-" + f, school, 0, Floors[f] - 0.5f, 5, 0, Tags.Floor);
                floor.layer = Tags.AiVisualObstacles;
                Box(floor, 60, 0.5f, 60, false);
            }

            // stairwell at the west wall: from each landing, the zone to the north goes up, the one to the south down
            Transform[] landings = new Transform[Floors.Length];
            for (int f = 0; f < Floors.Length; f++) landings[f] = Point("StairsLanding-" + f, school, StairsLandingX, Floors[f], 0, 90);
            for (int f = 0; f < Floors.Length; f++)
            {
                if (f < 3) Stairs("Stairs-Up-" + f, school, StairsX, Floors[f], StairsZ, landings[f + 1]);
                if (f > 0) Stairs("Stairs-Down-" + f, school, StairsX, Floors[f], -StairsZ, landings[f - 1]);
            }

            // door portals: the ground-floor entrances and the roof door crossfade inside and outside sounds
            Vector3[] doors = { new Vector3(0, 0, -25), new Vector3(30, 0, 5), new Vector3(-30, 0, 10), new Vector3(0, 0, 35), new Vector3(20, 0, 35) };
            for (int i = 0; i < doors.Length; i++) Portal("DoorPortal Floor-1 (" + i + ")", doors[i]);
            Portal("DoorPortal Roof (3)", new Vector3(-20, Floors[3], 0));

            // classroom (ground floor, north): the player's desk (exam on school chapters), near enough to the
            // teacher's place (TeachersPlace-1) that she hears his remark on her mark
            Desk("PlayersDesk", Tags.PlayersDesk, new Vector3(5, 0, 14));
            // tea room on the second floor (ConfessChapter2 seats the player at -0.52, 24.05, 23.7)
            Desk("TeaDesk", Tags.TeaDesk, new Vector3(-3.5f, Floors[2], 23.7f));
            Node("TableCameraAnchor", null, -0.5f, Floors[2] + 2.2f, 20.5f).transform.rotation = Quaternion.Euler(20, 0, 0);
            // changing room (gym clothes) by the west entrance
            GameObject cloth = Node("ChangingCloth", null, -26, 0, 16, 0, Tags.ChangingCloth);
            Box(cloth, 2, 2.5f, 2);
            Node("marker", cloth, 0, 2.6f, 0);

            // the toilet, where students sneak a smoke on the bench (achievement for a kill in it)
            GameObject toilet = Node("Toilet", null, -20, 0, -30);
            Box(toilet, 5, 3, 5);
            toilet.AddComponent<ToiletAchievementTrigger>();
            Remark("RemarkToilet", toilet, "ui.location.phrase.2");

            // the roof edge: a unit standing there can be pushed off (PushFromRoofZone)
            GameObject zone = Node("PushFromRoofZone", null, 0, Floors[3], 33);
            Box(zone, 40, 3, 4);
            PushFromRoofZone push = zone.AddComponent<PushFromRoofZone>();
            push.startPoints = new Transform[] { Point("start-0", zone, -10, 0, 0.5f), Point("start-1", zone, 0, 0, 0.5f), Point("start-2", zone, 10, 0, 0.5f) };
            push.endPoints = new Transform[] { Point("end-0", zone, -10, 0, 3), Point("end-1", zone, 0, 0, 3), Point("end-2", zone, 10, 0, 3) };
            push.groundPoint = Point("ground", zone, 0, -Floors[3], 6);
            push.cameraPoint1 = Point("camera-1", zone, -4, 3, -4);
            push.cameraPoint2 = Point("camera-2", zone, -4, -Floors[3] + 3, 12);
        }

        static void Stairs(string name, GameObject parent, float x, float y, float z, Transform exit)
        {
            GameObject go = Node(name, parent, x, y, z, 0, Tags.Stairs);
            Box(go, 1.5f, 2.5f, 1.5f);
            StairsDirection dir = go.AddComponent<StairsDirection>();
            dir.angle = 30;
            dir.upDirection = Vector3.forward;
            go.AddComponent<WorldStairs>().exit = exit;
        }

        static void Portal(string name, Vector3 pos)
        {
            GameObject go = Node(name, null, pos);
            Box(go, 4, 3, 2);
            SoundTweenPortal p = go.AddComponent<SoundTweenPortal>();
            p.point1 = Point("inside", go, 0, 0, 1);
            p.point2 = Point("outside", go, 0, 0, -1);
            p.sounds1 = new AudioSource[] { SoundChild(go, "InsideSound", "Sounds/ambient/corridor_loud", true) };
            p.sounds2 = new AudioSource[] { SoundChild(go, "OutsideSound", "Sounds/ambient/yard_day", true) };
            p.value = pos.y > 1 ? 0 : 1;
        }

        // a desk the player sits at: anchor (seat), anchor_2 (where she stands up), the camera anchor, the
        // head-look target and the marker that InitLevel4/6 hide
        static void Desk(string name, string tag, Vector3 pos)
        {
            GameObject go = Node(name, null, pos, 0, tag);
            Box(go, 1.6f, 1.5f, 1.6f);
            Node("anchor", go, 0, 0, -0.5f);
            Node("anchor_2", go, 0, 0, -1.3f);
            Node("CameraAnchorSitDesk", go, 0.8f, 1.9f, -1.6f, -20).transform.localRotation = Quaternion.Euler(30, -20, 0);
            Node("headIkTarget", go, 0, 0.8f, 0.3f);
            Node("marker", go, 0, 2.2f, 0);
        }

        // a rival walking in says something about the place (LocationTriggerPhrase)
        static void Remark(string name, GameObject parent, string phrase)
        {
            GameObject go = Node(name, parent, 0, 0, 0);
            Box(go, 5, 3, 5);
            go.AddComponent<LocationTriggerPhrase>().phrase = phrase;
        }

        static void Graveyard()
        {
            // behind the school, south-east: the level-1/2 shovel lies at 32.3, 3.04, -105.95
            GameObject yard = Node("Graveyard", null, 0, 0, 0);
            Remark("RemarkGraveyard", Node("GraveyardGate", yard, 34, 0, -92), "ui.location.phrase.1");
            Grave("grave_01", yard, new Vector3(28, 0, -100));
            Grave("grave_02 (2)", yard, new Vector3(34, 0, -100));
            Grave("grave_03", yard, new Vector3(40, 0, -100));
            // near the other chapters' shovels
            Grave("grave_04", yard, new Vector3(-44, 0, -26));
            Grave("grave_05", yard, new Vector3(-84, 0, -28));
            Grave("grave_06", yard, new Vector3(-110, 0, -78));
            Grave("grave_07", yard, new Vector3(-270, 0, -36));
        }

        // Grave (tag Grave, the player digs it with the shovel): three looks (initial, open, closed) and the
        // detector that counts the bodies inside once it is closed
        static void Grave(string name, GameObject parent, Vector3 pos)
        {
            GameObject go = Node(name, parent, pos, 0, Tags.Grave);
            Box(go, 2.5f, 2, 3.5f);
            Grave g = go.AddComponent<Grave>();
            g.state = new GameObject[] { Node("grave-initial", go, 0, 0, 0), Inactive(Node("grave-open", go, 0, 0, 0)), Inactive(Node("grave-closed", go, 0, 0, 0)) };
            GameObject det = Node("GraveCollisionDetector", go, 0, 0, 0);
            Box(det, 4, 3, 5);
            g.detector = det.AddComponent<GraveCollisionDetector>();
        }
    }
}
