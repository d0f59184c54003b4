// The 3D world that Unity's scene files and prefabs held, built in code: the home scene (0), the school
// scene (1) and the prefabs the scripts load (player, NPC, weapons, chapter objects). Only what the scripts
// look up by name or tag, with the components, colliders and wired fields they use.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public static partial class World
{
    // seconds of each GameController.DaySchedule step: beforeLessons, lessons, afterLessons, timeGoHome, dayEnd
    // (360 s: chapter 5, with its far shovel and two rivals, is passed by about 330 s; its storm is first remarked on at 300 s)
    public static readonly int[] DaySchedule = { 60, 120, 60, 90, 30 };

    // ---------- small helpers ----------
    internal static GameObject Node(string name, GameObject parent, float x, float y, float z, float rotY = 0, string tag = null)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = new Vector3(x, y, z);
        go.transform.localRotation = Quaternion.Euler(0, rotY, 0);
        if (tag != null) go.tag = tag;
        return go;
    }

    internal static GameObject Node(string name, GameObject parent, Vector3 pos, float rotY = 0, string tag = null)
    {
        return Node(name, parent, pos.x, pos.y, pos.z, rotY, tag);
    }

    internal static GameObject Inactive(GameObject go)
    {
        go.SetActive(false);
        return go;
    }

    // a box collider standing on the object's origin (center lifted by half the height)
    internal static BoxCollider Box(GameObject go, float sx, float sy, float sz, bool trigger = true)
    {
        BoxCollider b = go.AddComponent<BoxCollider>();
        b.size = new Vector3(sx, sy, sz);
        b.center = new Vector3(0, sy / 2, 0);
        b.isTrigger = trigger;
        return b;
    }

    internal static SphereCollider Ball(GameObject go, float radius, bool trigger = true)
    {
        SphereCollider s = go.AddComponent<SphereCollider>();
        s.radius = radius;
        s.isTrigger = trigger;
        return s;
    }

    internal static CapsuleCollider Capsule(GameObject go, float radius, float height, bool trigger)
    {
        CapsuleCollider c = go.AddComponent<CapsuleCollider>();
        c.radius = radius;
        c.height = height;
        c.center = new Vector3(0, height / 2, 0);
        c.direction = 1;
        c.isTrigger = trigger;
        return c;
    }

    internal static AudioClip Clip(string path)
    {
        return Resources.Load(path, typeof(AudioClip)) as AudioClip;
    }

    internal static AudioClip[] Clips(string path, int count)
    {
        AudioClip[] r = new AudioClip[count];
        for (int i = 0; i < count; i++) r[i] = Clip(path + "/" + (i + 1));
        return r;
    }

    internal static AudioSource Sound(GameObject go, string clip = null, bool loop = false)
    {
        AudioSource a = go.AddComponent<AudioSource>();
        a.playOnAwake = false;
        a.loop = loop;
        if (clip != null) a.clip = Clip(clip);
        return a;
    }

    internal static AudioSource SoundChild(GameObject parent, string name, string clip, bool loop = false)
    {
        return Sound(Node(name, parent, 0, 0, 0), clip, loop);
    }

    internal static Light Lamp(string name, GameObject parent, Color color, float intensity = 1)
    {
        GameObject go = Node(name, parent, 0, 30, 0);
        go.transform.rotation = Quaternion.Euler(50, -30, 0);
        Light l = go.AddComponent<Light>();
        l.color = color;
        l.intensity = intensity;
        return l;
    }

    internal static GameObject[] Children(GameObject parent, string prefix, int count, bool active = false)
    {
        GameObject[] r = new GameObject[count];
        for (int i = 0; i < count; i++)
        {
            r[i] = Node(prefix + i, parent, 0, 0, 0);
            if (!active) r[i].SetActive(false);
        }
        return r;
    }

    internal static Transform Point(string name, GameObject parent, float x, float y, float z, float rotY = 0)
    {
        return Node(name, parent, x, y, z, rotY).transform;
    }

    // ---------- objects both scenes hold ----------

    // The object tagged GameController: GameController, HashIDs (its ids are read by everyone from Awake on)
    // and the Waypoints that a terrified student runs between (MurderState).
    static GameController BuildGameController(Vector3[] waypoints)
    {
        GameObject go = Node("GameController", null, 0, 0, 0, 0, "GameController");
        go.AddComponent<HashIDs>();
        GameController gc = go.AddComponent<GameController>();
        gc.dayScheduleDurations = (int[])DaySchedule.Clone();
        Waypoints wp = go.AddComponent<Waypoints>();
        GameObject holder = Node("Waypoints", go, 0, 0, 0);
        wp.waypoints = new Transform[waypoints.Length];
        for (int i = 0; i < waypoints.Length; i++)
            wp.waypoints[i] = Node("Waypoint-" + i, holder, waypoints[i]).transform;
        return gc;
    }

    // The music player: lives on (DontDestroyOnLoad); a second one in the next scene destroys itself.
    static void BuildSoundController()
    {
        GameObject go = Node("SoundController", null, 0, 0, 0);
        SoundController sc = go.AddComponent<SoundController>();
        sc.source = Sound(go, null, true);
        sc.source.volume = 0.6f;
        sc.themes = new AudioClip[]
        {
            Clip("Sounds/themes/gameplay"), Clip("Sounds/themes/gameplay_bad"),
            Clip("Sounds/themes/nightmare"), Clip("Sounds/themes/storytelling")
        };
        sc.audioMixer = new AudioMixer();
        sc.audioMixer.name = "MasterMixer";
    }

    // The "TouchCamera" object whose drags turn the camera. (The Main Camera itself is the player's
    // "cameraMobile" child: FancyCamera unparents it at start.)
    static void BuildTouchCamera()
    {
        Node("TouchCamera", null, 0, 0, 0).AddComponent<TouchCamera>();
    }

    public static void BuildHomeScene()
    {
        BuildGameController(new Vector3[] { new Vector3(38, -3.6f, -56), new Vector3(42, -3.6f, -58) });
        BuildSoundController();
        Home.Build();
    }

    public static void BuildSchoolScene()
    {
        BuildGameController(School.Waypoints);
        BuildSoundController();
        School.Build();
    }
}
