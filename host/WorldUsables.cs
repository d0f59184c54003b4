// The objects NPCs use on their day schedules (NpcController finds them by the names the level data
// gives): talk circles, benches and desks, the staff room, the teachers' places, the nurse's office,
// the kissing spots. Every name any level's schedule uses is built, with the kind its name says; the
// talk circles get phrases for the NPCs that meet there (the plain ones, for whoever's turn it is) and a
// "-witness" twin (InitLevel3 swaps it in when witnesses of a former chapter gossip there).
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

public static partial class World
{
    /// <summary>
    /// Turns the schedule names from every level's data into usable objects. Build collects the
    /// names and the NPC ids that use them, places each name with Places or SparePlace, and
    /// BuildOne picks its kind from the name.
    /// </summary>
    static class Usables
    {
        // where the named usables stand (x, y, z, facing)
        static readonly Dictionary<string, float[]> Places = new Dictionary<string, float[]>
        {
            { "Talk-Circle_id1", new float[] { -12, 0, -6, 0 } },
            { "Talk-Circle_id2", new float[] { 0, 0, -6, 0 } },
            { "Talk-Circle_id5", new float[] { 12, 0, -6, 0 } },
            { "Talk-Circle_Gate", new float[] { 0, 0, -38, 0 } },
            { "Talk-Circle_Roof_id2", new float[] { -8, 36, 32.5f, 0 } },
            { "Talk-Circle_principal_id1", new float[] { 20, 0, -2, 0 } },
            { "Talk-Circle_principal_id2", new float[] { 24, 0, 3, 0 } },
            { "Talk-Circle_principal_id3", new float[] { 20, 0, 8, 0 } },
            { "Talk-Circle_Teachers", new float[] { 22, 0, 24, 0 } },
            { "StaffRoom", new float[] { 22, 0, 21, 180 } },
            { "TeachersPlace-1", new float[] { 1, 0, 19, 180 } },
            { "TeachersPlace-2", new float[] { -1, 0, 19, 180 } },
            { "NurseOffice", new float[] { 26, 0, 12, 270 } },
            { "Bench-1", new float[] { -8, 0, -20, 180 } },
            { "Bench-2", new float[] { 8, 0, -20, 180 } },
            { "Bench-Smoke", new float[] { -20, 0, -30, 90 } },
            { "Bench-Cafe", new float[] { 2, 24, 24, 270 } },
            { "Cafe", new float[] { 2, 24, 24, 270 } },
            { "KissingSpot_id1", new float[] { -15, 0, -15, 0 } },
            { "KissingSpot_id2", new float[] { 15, 0, -15, 0 } },
            { "KissingSpot_id3", new float[] { 0, 0, -28, 0 } },
        };

        /// <summary>
        /// These are built even when no level's schedule names them. Their user lists stay empty,
        /// so as circles they get two points and one phrase with npcID 0.
        /// </summary>
        static readonly string[] AlwaysBuilt =
        {
            "Talk-Circle_principal_id2", "KissingSpot_id1", "KissingSpot_id2", "KissingSpot_id3", "Talk-Circle_id1",
            "Talk-Circle_id2", "Talk-Circle_id5", "Talk-Circle_Roof_id2", "Talk-Circle_principal_id1", "Talk-Circle_principal_id3"
        };

        public static void Build()
        {
            // name -> ids of the NPCs that use it in any chapter (in order of first use)
            Dictionary<string, List<int>> users = new Dictionary<string, List<int>>();
            // The names are seeded before the level loop, so TryGetValue finds them there and
            // schedule users are added to the same lists.
            foreach (string n in AlwaysBuilt) users[n] = new List<int>();
            // The bound is inclusive, so levels 0 through LEVELS_QUANTITY are read. A level whose
            // file is missing or unreadable gives null and is skipped.
            for (int level = 0; level <= GameController.LEVELS_QUANTITY; level++)
            {
                LevelMeta meta = Load(level);
                if (meta == null || meta.npcs == null) continue;
                foreach (NpcMeta npc in meta.npcs)
                {
                    if (npc.usableObjectAndTimeMeta == null) continue;
                    foreach (UsableObjectAndTimeMeta u in npc.usableObjectAndTimeMeta)
                    {
                        if (string.IsNullOrEmpty(u.usableObject)) continue;
                        List<int> ids;
                        if (!users.TryGetValue(u.usableObject, out ids)) users[u.usableObject] = ids = new List<int>();
                        // An NPC that uses the same object in several schedule entries or chapters
                        // is listed once, at its first use.
                        if (!ids.Contains(npc.id)) ids.Add(npc.id);
                    }
                }
            }
            GameObject holder = Node("UsableObjects", null, 0, 0, 0);
            int spare = 0;
            foreach (KeyValuePair<string, List<int>> u in users)
            {
                float[] p;
                // spare++ runs for every name the table lacks, Desk names included, though
                // SparePlace ignores the index for those. A Desk name met earlier therefore leaves
                // a gap in the yard row.
                if (!Places.TryGetValue(u.Key, out p)) p = SparePlace(u.Key, spare++);
                Vector3 pos = new Vector3(p[0], p[1], p[2]);
                BuildOne(u.Key, holder, pos, p[3], u.Value);
                // The witness twin gets the same position, facing and users. It is built for every
                // Talk-Circle name, and with witness true it is always the advanced kind, even for
                // the plain circles.
                if (u.Key.StartsWith("Talk-Circle"))
                    Circle(u.Key + "-witness", holder, pos, p[3], u.Value, true);
            }
        }

        static LevelMeta Load(int level)
        {
            // Returns null when no asset exists at Resources/Levels/levelN, so Build skips that
            // level.
            TextAsset text = Resources.Load("Levels/level" + level, typeof(TextAsset)) as TextAsset;
            if (text == null) return null;
            // A parse failure is logged as a warning and gives null, so one bad level file does
            // not stop the others from being read.
            try { return (LevelMeta)new XmlSerializer(typeof(LevelMeta)).Deserialize(new StringReader(text.text)); }
            catch (System.Exception e) { Debug.LogWarning("Levels/level" + level + ": " + e.Message); return null; }
        }

        // names the table does not know: desks in the classroom row, others along the yard
        static float[] SparePlace(string name, int index)
        {
            int k;
            // For example, "Desk-3" gives k = 3 and stands at x = -9 + 6 = -3, z = 12. A suffix
            // that is not an integer, such as "Desk-A", falls through to the yard row.
            if (name.StartsWith("Desk-") && int.TryParse(name.Substring(5), out k)) return new float[] { -9 + 2 * k, 0, 12, 0 };
            // Yard spots are 5 apart along x at z = -12. Index 2 gives x = -20 + 10 = -10.
            return new float[] { -20 + 5 * index, 0, -12, 0 };
        }

        static GameObject BuildOne(string name, GameObject parent, Vector3 pos, float rotY, List<int> ids)
        {
            // The order of the tests matters. "Bench-Smoke" and "Bench-Cafe" fail the prefix tests
            // and reach the Contains tests, and a name starting with "Desk" takes the writing desk
            // even if it contains "Cafe".
            if (name.StartsWith("Talk-Circle") || name.StartsWith("KissingSpot"))
                return Circle(name, parent, pos, rotY, ids, false);
            if (name.StartsWith("TeachersPlace"))
                return Office<UsableTeachersPlace>(name, parent, pos, rotY, 1, UsableTalkBench.SitAnimationType.sit, 14, 6);
            if (name.StartsWith("Nurse"))
                return Office<UsableNurseOffice>(name, parent, pos, rotY, 1, UsableTalkBench.SitAnimationType.nurseSit, 5, 5, "ui.dialogreplies.14");
            // The staff room reuses the nurse office component, with three computer seats and two
            // phrases.
            if (name.StartsWith("StaffRoom"))
                return Office<UsableNurseOffice>(name, parent, pos, rotY, 3, UsableTalkBench.SitAnimationType.sitComputer, 6, 5, "ui.dialogreplies.173", "ui.dialogreplies.174");
            if (name.StartsWith("Desk"))
                return Bench(name, parent, pos, rotY, 1, UsableTalkBench.SitAnimationType.sitWrite);
            if (name.Contains("Smoke"))
                return Bench(name, parent, pos, rotY, 3, UsableTalkBench.SitAnimationType.smoke);
            if (name.Contains("Cafe"))
                return Bench(name, parent, pos, rotY, 3, UsableTalkBench.SitAnimationType.sitDrink);
            return Bench(name, parent, pos, rotY, 3, UsableTalkBench.SitAnimationType.sit);
        }

        // the plain circles (UsableTalkCircle): whoever's turn it is says the next phrase
        static readonly string[] PlainCircles = { "Talk-Circle_id1", "Talk-Circle_id5" };

        /// <summary>
        /// One array instance is handed to every plain circle and every bench, so changing its
        /// contents changes them all.
        /// </summary>
        static readonly string[] Chat = { "ui.talkcircle.phrase.1", "ui.talkcircle.phrase.2", "ui.talkcircle.phrase.3", "ui.talkcircle.phrase.4" };

        // NPCs stand round the centre and talk in turns (the others' TalkCirclePhrase: who says what)
        static GameObject Circle(string name, GameObject parent, Vector3 pos, float rotY, List<int> ids, bool witness)
        {
            GameObject go = Node(name, parent, pos, rotY);
            GameObject center = Node("center", go, 0, 0, 0);
            // The number of standing points is clamped to 2 through 6. No users gives 2, four
            // gives 4, and nine gives 6.
            int points = Mathf.Max(2, Mathf.Min(ids.Count, 6));
            GameObject[] wayPoints = new GameObject[points];
            for (int i = 0; i < points; i++)
            {
                float a = i * 2 * Mathf.PI / points;
                // Sin on x and Cos on z put point 0 straight ahead at radius 1.2. With four points
                // they sit at (0, 1.2), (1.2, 0), (0, -1.2) and (-1.2, 0) in x, z.
                wayPoints[i] = Node("point-" + i, go, Mathf.Sin(a) * 1.2f, 0, Mathf.Cos(a) * 1.2f);
            }
            // Only the non-witness builds of the names in PlainCircles get the turn-taking
            // component. Every other circle gets per-NPC phrases.
            if (!witness && System.Array.IndexOf(PlainCircles, name) >= 0)
            {
                UsableTalkCircle plain = go.AddComponent<UsableTalkCircle>();
                plain.center = center;
                plain.patrolWayPoints = wayPoints;
                plain.phrases = Chat;
                return go;
            }
            UsableTalkCircleAdvanced c = go.AddComponent<UsableTalkCircleAdvanced>();
            c.center = center;
            c.patrolWayPoints = wayPoints;
            List<TalkCirclePhrase> phrases = new List<TalkCirclePhrase>();
            // Each user gets one phrase, even when there are more users than standing points. An
            // empty list still gets one phrase, with npcID 0.
            for (int i = 0; i < Mathf.Max(ids.Count, 1); i++)
            {
                int id = ids.Count > 0 ? ids[i] : 0;
                // Normal phrases cycle 1 to 4, so i = 5 gives "ui.talkcircle.phrase.2". Witness
                // keys append i % 3, so i = 4 gives "ui.talkcircle.replies.211".
                string phrase = witness ? "ui.talkcircle.replies.21" + (i % 3) : "ui.talkcircle.phrase." + (i % 4 + 1);
                phrases.Add(new TalkCirclePhrase { npcID = id, phraseID = phrase });
            }
            c.phrases = phrases.ToArray();
            // Only the witness twins get red speech bubbles.
            if (witness) c.speechBubbleColor = SpeechBubble.red;
            return go;
        }

        static UsableTalkBench Seats(UsableTalkBench b, GameObject go, int seats)
        {
            b.places = new Transform[seats];
            // Seats are centred on the pivot, 0.8 apart. Three seats give x = -0.8, 0 and 0.8, and
            // one seat gives x = 0.
            for (int i = 0; i < seats; i++) b.places[i] = Point("seat-" + i, go, (i - (seats - 1) / 2f) * 0.8f, 0, 0);
            return b;
        }

        static GameObject Bench(string name, GameObject parent, Vector3 pos, float rotY, int seats, UsableTalkBench.SitAnimationType type)
        {
            GameObject go = Node(name, parent, pos, rotY);
            UsableTalkBench b = Seats(go.AddComponent<UsableTalkBench>(), go, seats);
            b.sitAnimationType = type;
            b.phrases = Chat;
            return go;
        }

        // an office with a trigger round it: when the player comes in, the adult there speaks
        static GameObject Office<T>(string name, GameObject parent, Vector3 pos, float rotY, int seats, UsableTalkBench.SitAnimationType type,
            float width, float depth, params string[] phrases) where T : UsableNurseOffice
        {
            GameObject go = Node(name, parent, pos, rotY);
            BoxCollider zone = Box(go, width, 3, depth);
            // The collider is lifted so its bottom sits at the pivot. It is pushed forward so it
            // spans from -0.5 to depth - 0.5 on z; depth 6 gives a span from -0.5 to 5.5.
            zone.center = new Vector3(0, 1.5f, depth / 2 - 0.5f);
            T office = go.AddComponent<T>();
            Seats(office, go, seats);
            office.sitAnimationType = type;
            office.talkDelay = 10;
            // The phrases come from the params array, so a call with none leaves the office with
            // an empty array.
            office.phrases = phrases;
            return go;
        }
    }
}
