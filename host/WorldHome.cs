// The home scene (0): the girl's room behind the main menu. InitLevel0 (on the Quests/Level0 object) seats
// her at the table or reading in bed, then, when a chapter starts, puts her at a spawn point next to the
// door (school chapters) or the bed (nightmares); the shop corner opens the shop.
using UnityEngine;

public static partial class World
{
    static class Home
    {
        public static void Build()
        {
            BuildTouchCamera();
            Light sun = Lamp("Mobile Directional light", null, new Color(0.964705f, 0.956862f, 0.894117f));
            sun.transform.position = new Vector3(40, 5, -52);

            // mirror in the shop corner, turned by MainScreen while shopping
            GameObject mirror = Node("MirrorCamera", null, 45.5f, -2.2f, -57.5f, -90);
            mirror.AddComponent<Camera>().enabled = false;
            mirror.AddComponent<MirrorCamera>();

            // spawn points (InitLevel0 finds them by name; GameController by the tag)
            Node("PlayerSpawnPosition", null, 38f, -3.6f, -58f, 180, "PlayerSpawnPosition");
            Node("PlayerSpawnPositionNightmare", null, 41f, -3.6f, -58f, 180);
            Node("PlayerSpawnPositionDoor", null, 41f, -3.6f, -60.4f, 0);

            // fixed camera places: at the table, at the bed, and behind each spawn point
            CameraPos("CameraPos-1", 33.8f, -1.9f, -47.5f, 150);
            CameraPos("CameraPos-2", 41.5f, -1.9f, -52f, 160);
            CameraPos("CameraPos-1b", 38f, -1.2f, -54.5f, 180);
            CameraPos("CameraPos-2b", 41f, -1.2f, -54.5f, 180);
            CameraPos("CameraPos-3b", 41f, -1.2f, -64f, 0);

            // the door (school chapters) and the bed (nightmares): InitLevel0 tags the one to use
            // (StartGameDoor / StartGameBed) and shows its marker; the player's trigger reaches them
            // from the spawn points beside them
            GameObject door = Node("DoorCollider", null, 39f, -3.6f, -59.2f);
            Box(door, 4.5f, 2.5f, 2f);
            Node("marker_door", null, 39f, -1f, -59.2f);
            GameObject bed = Node("Bed_00", null, 42.2f, -3.6f, -59.3f);
            Box(bed, 1.6f, 1f, 3f);
            Node("marker_bed", null, 42.2f, -2.5f, -59.3f);

            // the shop corner (tag Shop) with the places MainScreen moves the player and the camera to
            GameObject shop = Node("ShopZone", null, 45f, -3.6f, -56f, 0, "Shop");
            Box(shop, 1.5f, 2f, 1.5f);
            Node("marker_shop", shop, 0, 2.2f, 0);
            Node("ShopPlayerPosition", null, 45f, -3.6f, -57f, 90);
            CameraPos("ShopCameraPosition", 47.5f, -2.2f, -57f, -90);

            // the chairs, table and bed the player sits at (InitLevel0 puts her there by coordinates)
            Node("Table", null, 35.6f, -3.63f, -49.2f);
            Node("Bed", null, 43.23f, -3.61f, -55.3f);
        }

        static void CameraPos(string name, float x, float y, float z, float rotY)
        {
            GameObject go = Node(name, null, x, y, z);
            go.transform.rotation = Quaternion.Euler(12, rotY, 0);
        }
    }
}
