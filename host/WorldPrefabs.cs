// Prefabs the scripts load with Resources.Load: "Player", "NPC-Default", the weapons lying around and the
// blood effects. Built once, lazily, in asset mode; Instantiate copies them with their wiring.
using System;
using UnityEngine;

// Things lying around rest on the floor below them: the stand-in school has flat floors at the heights
// of World.Floors (the original yard had slopes and a sunken baseball field).
public class WorldFloorSnap : MonoBehaviour
{
    /// <summary>
    /// Lifting the probe by 2 before looking down lets an object spawned up to 2 units under a
    /// floor land on that floor. For example, y = 11 probes 13 and lands on 12, and y = 1 probes 3
    /// and lands on 0.
    /// </summary>
    void Awake()
    {
        Vector3 p = transform.position;
        transform.position = new Vector3(p.x, World.FloorBelow(p.y + 2f), p.z);
    }
}

public static partial class World
{
    public static readonly float[] Floors = { 0f, 12f, 24f, 36f };

    /// <summary>
    /// Floors must stay in ascending order, because the last entry at or below y wins. For example,
    /// y = 25 gives 24 and y = 40 gives 36. Anything below the lowest floor still gets Floors[0].
    /// </summary>
    public static float FloorBelow(float y)
    {
        float best = Floors[0];
        foreach (float f in Floors) if (f <= y) best = f;
        return best;
    }

    /// <summary>
    /// WeaponNames and WeaponTypes are parallel arrays. Entry i of one belongs with entry i of the
    /// other. The loop runs over WeaponNames.Length, so WeaponTypes must be at least as long.
    /// </summary>
    static readonly string[] WeaponNames = { "shovel", "crowbar", "bat", "kitchen_knife", "axe", "katana", "screwdriver", "hummer" };
    static readonly Weapon.WeaponType[] WeaponTypes =
    {
        Weapon.WeaponType.shovel, Weapon.WeaponType.crowbar, Weapon.WeaponType.baseballBat, Weapon.WeaponType.kitchenKnife,
        Weapon.WeaponType.axe, Weapon.WeaponType.katana, Weapon.WeaponType.screwdriver, Weapon.WeaponType.hummer
    };

    public static void RegisterPrefabs()
    {
        Resources.RegisterPrefab("Player", BuildPlayer);
        Resources.RegisterPrefab("NPC-Default", BuildNpc);
        for (int i = 0; i < WeaponNames.Length; i++)
        {
            // n and t are fresh locals on each pass, so every lambda captures its own pair. A
            // lambda that read WeaponNames[i] would see the shared loop variable after the loop
            // had finished.
            string n = WeaponNames[i];
            Weapon.WeaponType t = WeaponTypes[i];
            Resources.RegisterPrefab("Weapon/Weapon-" + n, () => BuildWeapon("Weapon-" + n, t));
        }
        Resources.RegisterPrefab("Weapon/cigarette", () => new GameObject("cigarette"));
        Resources.RegisterPrefab("Weapon/pack_of_cigarettes", () => new GameObject("pack_of_cigarettes"));
        Resources.RegisterPrefab("Effect-blood5", () => BuildEffect("Effect-blood5"));
        Resources.RegisterPrefab("Effect-blood16", () => BuildEffect("Effect-blood16"));
        Chapters.Register();
    }

    // a weapon to pick up: tag Weapon, the Weapon with its type, a trigger the player's trigger touches
    static GameObject BuildWeapon(string name, Weapon.WeaponType type)
    {
        GameObject go = new GameObject(name);
        go.tag = Tags.Weapon;
        go.AddComponent<WorldFloorSnap>();
        go.AddComponent<Weapon>().weaponType = type;
        // The trigger cube is 1.2 units on each side. The player's trigger touching it puts this
        // weapon in PlayerController's colliders list.
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.size = new Vector3(1.2f, 1.2f, 1.2f);
        box.isTrigger = true;
        // The body is kinematic so gravity and pushes leave the snapped position alone.
        Rigidbody rb = go.AddComponent<Rigidbody>();
        rb.isKinematic = true;
        return go;
    }

    static GameObject BuildEffect(string name)
    {
        GameObject go = new GameObject(name);
        go.AddComponent<ParticleSystem>();
        // The effect object is destroyed 3 seconds after its Start.
        go.AddComponent<WorldAutoDestroy>().lifetime = 3;
        return go;
    }

    // ---------- characters ----------

    const int WearCount = 10;   // CharacterPrefabPreferences.WearTypes

    // The player girl: PlayerController on the root (layer Player), its Rigidbody, the CapsuleCollider that
    // is her trigger for what she can use (weapons, NPCs, graves, desks...), the anchors the cameras use,
    // the hearing child (NPC talk within reach becomes speech bubbles) and one wear child per WearTypes.
    static GameObject BuildPlayer()
    {
        GameObject go = new GameObject("Player");
        go.tag = Tags.Player;
        go.layer = Tags.PlayerLayer;
        Rigidbody rb = go.AddComponent<Rigidbody>();
        // Physics may move her but never turn or tip her. Turning is done only by
        // PlayerController.Update writing the rotation.
        rb.constraints = RigidbodyConstraints.FreezeRotation;
        Capsule(go, 0.6f, 1.8f, true);
        PlayerController pc = go.AddComponent<PlayerController>();
        pc.speed = 1; pc.walkSpeed = 0.5f; pc.rotationSpeed = 4;

        Node("CameraAnchor", go, 0, 1.6f, 0);
        Node("CameraStartPosition", go, 0, 2.5f, -5);
        Node("TeachersAnchor", go, 0, 0, -0.6f);
        Node("CameraPivot", go, 0, 1.6f, 0);
        Node("CameraAnchorTalkRight", go, 1.6f, 1.8f, 2.2f, -145);
        Node("CameraAnchorTalkLeft", go, -1.6f, 1.8f, 2.2f, 145);
        pc.headIkTarget = Node("headIkTarget", go, 0, 1.6f, 1.5f).transform;
        // The camera child is built inactive. PlayerController.Awake switches it on before reading
        // its transform.
        pc.cameraMobile = MainCamera(go);
        pc.cameraPc = Inactive(Node("CameraPc", go, 0, 3, -6));

        GameObject hearing = Node("PlayerHearing", go, 0, 1, 0);
        // Layer 2 is Unity's Ignore Raycast, so raycasts pass through the 8-unit hearing sphere.
        hearing.layer = 2;
        // The child has its own kinematic Rigidbody so the sphere is not part of the root's
        // compound collider. Its trigger hits then stay with PlayerHearing and never reach
        // PlayerController's trigger handlers.
        hearing.AddComponent<Rigidbody>().isKinematic = true;
        Ball(hearing, 8);
        hearing.AddComponent<PlayerHearing>();

        Voice(go);
        pc.characterWear = new GameObject[WearCount];
        // Every wear starts inactive. SetAppearance activates exactly one of them.
        for (int i = 0; i < WearCount; i++) pc.characterWear[i] = Wear(go, i, true, null);
        return go;
    }

    // The Main Camera (tag MainCamera) comes with the player, as PlayerController's cameraMobile: the
    // FancyCamera that follows her (it leaves the player at start), the TweenPosition TouchCamera reads, the
    // ambient occlusion InitLevel0 switches off. PlayerController.Awake activates it.
    static GameObject MainCamera(GameObject player)
    {
        GameObject go = Inactive(Node("Main Camera", player, 0, 3, -6, 0, "MainCamera"));
        go.transform.localRotation = Quaternion.Euler(15, 0, 0);
        Camera cam = go.AddComponent<Camera>();
        go.AddComponent<AudioListener>();
        TweenPosition tp = go.AddComponent<TweenPosition>();
        tp.enabled = false;
        go.AddComponent<UnityStandardAssets.ImageEffects.ScreenSpaceAmbientOcclusion>();
        go.AddComponent<FancyCamera>().cam = cam;
        return go;
    }

    // An NPC: NpcController with its NavMeshAgent (walks the schedule), the solid capsule that the player's
    // trigger and the NPCs' eyes meet, the AI child (AiEventsDetector, its sight trigger and the AI animator
    // whose graph the active wear's aiController gives), the voice and one wear child per WearTypes (their
    // bodies' graph: Body.Npc).
    static GameObject BuildNpc()
    {
        GameObject go = new GameObject("NPC-Default");
        go.tag = Tags.NPC;
        go.layer = Tags.NpcLayer;
        Rigidbody rb = go.AddComponent<Rigidbody>();
        rb.isKinematic = true;
        rb.constraints = RigidbodyConstraints.FreezeRotation;
        Capsule(go, 0.3f, 1.8f, false);
        NavMeshAgent agent = go.AddComponent<NavMeshAgent>();
        // The agent's radius and height match the 0.3 × 1.8 capsule above.
        agent.speed = 1; agent.stoppingDistance = 0.2f; agent.radius = 0.3f; agent.height = 1.8f;
        NpcController npc = go.AddComponent<NpcController>();
        npc.navMeshAgent = agent;
        go.AddComponent<DoneEnemyAnimation>();

        GameObject ai = Node("AI", go, 0, 0, 0);
        // The AI child is on Ignore Raycast and has its own kinematic body, so its sight sphere
        // neither blocks rays nor merges into the root's collider.
        ai.layer = 2;
        ai.AddComponent<Rigidbody>().isKinematic = true;
        Animator aiAnim = ai.AddComponent<Animator>();
        AiEventsDetector detector = ai.AddComponent<AiEventsDetector>();
        // sightRadius is read straight after AddComponent, so the sphere takes the field's initial
        // value.
        SphereCollider sight = Ball(ai, detector.sightRadius);
        sight.center = new Vector3(0, 1, 0);
        aiAnim.runtimeAnimatorController = Ai.Student;

        Voice(go);
        npc.characterWear = new GameObject[WearCount];
        // Only the teacher wear gets the teacher AI graph. Every other wear drives the student
        // graph.
        for (int i = 0; i < WearCount; i++)
            npc.characterWear[i] = Wear(go, i, false, i == (int)CharacterPrefabPreferences.WearTypes.teacher ? Ai.Teacher : Ai.Student);
        // NPC wears get no body controller inside Wear, so this line is where the graph gets set.
        foreach (GameObject w in npc.characterWear) w.GetComponent<Animator>().runtimeAnimatorController = Body.Npc;
        return go;
    }

    // the child with CharacterSound and its AudioSource (footsteps, hits, voices)
    static void Voice(GameObject unit)
    {
        GameObject go = Node("CharacterSound", unit, 0, 1.5f, 0);
        CharacterSound cs = go.AddComponent<CharacterSound>();
        cs.audioSource = Sound(go);
        // Full volume holds up to 3 units, then falls off until 30.
        cs.audioSource.minDistance = 3; cs.audioSource.maxDistance = 30;
        cs.footStepsInSchool = Clips("Sounds/steps/school", 2);
        cs.footStepsOutside = Clips("Sounds/steps/outside", 2);
        cs.footStepsGrass = Clips("Sounds/steps/grass", 2);
        cs.drink = Clips("Sounds/actions/drink", 2);
        const string a = "Sounds/actions/";
        cs.digGrave = Clip(a + "dig_grave"); cs.hitKnife = Clip(a + "hit_knife"); cs.hitKatana = Clip(a + "hit_katana");
        cs.hitCrowbar = Clip(a + "hit_crowbar"); cs.hitScrewdrive = Clip(a + "hit_screwdriver"); cs.hitBat = Clip(a + "hit_bat");
        cs.hitShovel = Clip(a + "hit_shovel"); cs.hitAxe = Clip(a + "hit_axe"); cs.hitHammer = Clip(a + "hit_hammer");
        cs.pushRoof = Clip(a + "push_roof"); cs.teacherKills = Clip(a + "teacher_kills"); cs.changeCloth = Clip(a + "change_cloth");
        cs.pickWeapon = Clip(a + "pick_weapon"); cs.pickBody = Clip(a + "pick_body"); cs.dropBody = Clip(a + "drop_body");
        cs.smoke = Clip(a + "smoke"); cs.type = Clip(a + "type"); cs.bodyHiddenTheme = Clip("Sounds/themes/body_hidden");
        cs.buttonClick1 = Clip(a + "01_button_click"); cs.levelFailed = Clip("Sounds/themes/level_failed");
    }

    // One wear (an outfit model): its Animator (the body animations; "Speed" walks it), its
    // CharacterPrefabPreferences with the bones and objects the scripts switch: weapons in the right hand
    // (indexed by Weapon.WeaponType, 0 = empty hands), hand items (CharacterPrefabPreferences.HandItems),
    // hairs and accessories (shop), face and legs renderers (materials), hips with the ragdoll collider.
    static GameObject Wear(GameObject unit, int type, bool isPlayer, RuntimeAnimatorController ai)
    {
        // The loop index is cast straight to WearTypes, so wear types 0 to WearCount-1 must all
        // exist.
        CharacterPrefabPreferences.WearTypes wt = (CharacterPrefabPreferences.WearTypes)type;
        GameObject go = Inactive(Node("wear-" + wt, unit, 0, 0, 0));
        Animator anim = go.AddComponent<Animator>();
        anim.avatar = new Avatar { name = wt + "Avatar" };
        // Player bodies play at triple speed. NPCs turn root motion off because the NavMeshAgent
        // moves them.
        if (isPlayer) { anim.speed = PlayerAnimSpeed; anim.runtimeAnimatorController = Body.Player; }
        else anim.applyRootMotion = false;   // NPCs move by their NavMeshAgent
        CharacterPrefabPreferences p = go.AddComponent<CharacterPrefabPreferences>();
        p.avatar = anim.avatar;
        p.aiController = ai;
        p.isSchoolWear = wt == CharacterPrefabPreferences.WearTypes.girlSchool || wt == CharacterPrefabPreferences.WearTypes.girl_school_uniform_01
            || wt == CharacterPrefabPreferences.WearTypes.girl_school_uniform_02 || wt == CharacterPrefabPreferences.WearTypes.girl_school_uniform_03;

        GameObject hips = Node("mixamorig:Hips", go, 0, 1, 0);
        BoxCollider rag = hips.AddComponent<BoxCollider>();
        rag.size = new Vector3(0.4f, 0.4f, 0.3f);
        // The ragdoll collider starts disabled, so a living character's hips don't collide.
        rag.enabled = false;
        hips.AddComponent<Rigidbody>().isKinematic = true;
        p.pelvis = hips.transform;
        p.ragdollColliders = new Collider[] { rag };

        GameObject head = Node("mixamorig:Head", go, 0, 1.6f, 0);
        p.head = head.transform;
        p.face = Renderer(Node("face", head, 0, 0, 0.1f), "FacesMaterials/0/0-0");
        p.legs = Renderer(Node("legs", go, 0, 0.5f, 0), "LegsMaterials/body", "LegsMaterials/0");
        p.heartsParticles = Node("hearts", head, 0, 0.5f, 0);
        p.heartsParticles.AddComponent<ParticleSystem>().enableEmission = false;
        p.rightFoot = Point("mixamorig:RightFoot", go, 0.1f, 0.05f, 0);
        p.leftFoot = Point("mixamorig:LeftFoot", go, -0.1f, 0.05f, 0);
        GameObject rightHand = Node("mixamorig:RightHand", go, 0.3f, 0.9f, 0.1f);
        GameObject leftHand = Node("mixamorig:LeftHand", go, -0.3f, 0.9f, 0.1f);
        p.rightHandWeaponIK = Point("weaponIK", rightHand, 0, 0, 0);
        p.carryIkBack = Point("carryIkBack", go, 0, 1.1f, -0.1f);
        p.carryIkLeg = Point("carryIkLeg", go, 0, 0.5f, 0.1f);

        // Enum.GetNames lists names in value order, so weapons[i] matches (int)WeaponType only
        // while the enum values run 0, 1, 2, … without gaps.
        string[] weapons = Enum.GetNames(typeof(Weapon.WeaponType));
        p.weapons = new GameObject[weapons.Length];
        for (int i = 0; i < weapons.Length; i++) p.weapons[i] = Inactive(Node("weapon-" + weapons[i], rightHand, 0, 0, 0));
        // Empty hands start as the visible weapon slot.
        p.weapons[(int)Weapon.WeaponType.empty].SetActive(true);
        string[] items = Enum.GetNames(typeof(CharacterPrefabPreferences.HandItems));
        p.handItems = new GameObject[items.Length];
        // The phone goes in the left hand and every other hand item in the right.
        for (int i = 0; i < items.Length; i++) p.handItems[i] = Inactive(Node("item-" + items[i], i == (int)CharacterPrefabPreferences.HandItems.phone ? leftHand : rightHand, 0, 0, 0));

        if (isPlayer)
        {
            // The player gets 20 hairs plus head and face accessories for the shop. NPCs get 4
            // hairs and empty, non-null accessory arrays, so loops over them simply do nothing.
            p.hairs = Children(head, "hair-", 20);
            p.faceAccessories = Children(head, "faceAccessory-", 4);
            p.headAccessories = Children(head, "headAccessory-", 4);
        }
        else
        {
            p.hairs = Children(head, "hair-", 4);
            p.faceAccessories = new GameObject[0];
            p.headAccessories = new GameObject[0];
        }
        return go;
    }

    // the player's body animations run faster than the NPCs' walk: root motion moves her Speed*3 m/s
    const float PlayerAnimSpeed = 3f;

    static Transform Renderer(GameObject go, params string[] materials)
    {
        SkinnedMeshRenderer r = go.AddComponent<SkinnedMeshRenderer>();
        Material[] m = new Material[materials.Length];
        // A path that is missing or is not a Material leaves a null slot in the array.
        for (int i = 0; i < m.Length; i++) m[i] = Resources.Load(materials[i], typeof(Material)) as Material;
        r.materials = m;
        return go.transform;
    }
}

// Removes an effect after a while (particle systems with stop action "destroy").
public class WorldAutoDestroy : MonoBehaviour
{
    public float lifetime = 3;

    void Start()
    {
        Destroy(gameObject, lifetime);
    }
}
