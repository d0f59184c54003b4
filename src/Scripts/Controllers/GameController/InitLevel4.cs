/*
 * Sets up the fourth level as a scripted scene. The player gets a fixed appearance and an
 * inventory holding only the empty weapon, and three tagged stations lose their markers and tags.
 * A katana is placed. The first time the player equips it, player_OnWeaponEquiped runs a timed
 * sequence: the Target NPC reacts to a murder, camera, player and target move between named
 * anchors, and the target heads for one of three waypoints. Start looks up those anchors and the
 * waypoint and keeps them in fields for the handler.
 */
using UnityEngine;
using System;

public class InitLevel4 : MonoBehaviour
{
    PlayerController player;
    Transform cameraPos1, cameraPos2, cameraPos3, teacherPos, victimPos1, victimPos2;
    GameObject waypoint;
    /// <summary>
    /// Guards the sequence so only the first katana equip triggers it; later equips do nothing.
    /// </summary>
    bool isWeaponPicked = false;

    void Start()
    {
        RenderSettings.ambientIntensity = 0.4f;
        Instantiate(Resources.Load("Weapon/Weapon-katana"), new Vector3(6.189f, 1.468f, 33.7f), Quaternion.Euler(new Vector3(0, 0, 165)));

        GameObject[] usableGos = { GameObject.FindWithTag("PlayersDesk"), GameObject.FindWithTag("TeaDesk"), GameObject.FindWithTag("ChangingCloth") };
        foreach (GameObject usableGo in usableGos)
        {
            // Hiding the marker and clearing the tag means later FindWithTag calls for these three
            // tags no longer return these objects.
            usableGo.transform.Find("marker").gameObject.SetActive(false);
            usableGo.tag = "Untagged";
        }

        player = GameObject.FindWithTag("Player").GetComponent<PlayerController>();
        int id = 4;
        player.SetAppearance(id);
        // The appearance starts as a copy built from the saved account appearance; then hair, legs
        // and top color are overridden.
        PlayerAppearanceMeta appearance = new PlayerAppearanceMeta(Account.PlayerAppearance);
        appearance.hair = 8; appearance.legs = 9;
        int topColor = 13;
        player.CurrentAppearance.ApplyAppearance(appearance, topColor);

        player.inventory.Clear();
        // The inventory is left with only the empty weapon, which is equipped before the handler
        // below is attached.
        player.inventory.Add(Weapon.WeaponType.empty);
        player.EquipWeapon(Weapon.WeaponType.empty);
        player.OnWeaponEquiped += player_OnWeaponEquiped;

        GameObject.FindWithTag("CutSceneScreen").GetComponent<CutSceneScreen>().OnCloseScreen += ()=> { SoundController.Instance.SetMood(SoundController.SoundMood.nightmareTheme, true); };

        cameraPos1 = GameObject.Find("CameraAnchor-1").transform;
        cameraPos2 = GameObject.Find("CameraAnchor-2").transform;
        cameraPos3 = GameObject.Find("CameraAnchor-3").transform;
        teacherPos = GameObject.Find("TeacherPosition").transform;
        victimPos1 = GameObject.Find("VictimPosition1").transform;
        victimPos2 = GameObject.Find("VictimPosition2").transform;

        string[] levelWaypoints = { "RoofWaypoint", "StadiumWaypoint", "GateWaypoint" };
        // Random.Range(0, 3) yields 0, 1 or 2, one index per name, so the target flees to a random
        // one of the three waypoints each play.
        waypoint = GameObject.Find(levelWaypoints[UnityEngine.Random.Range(0, 3)]);
        InitLevel1.NurseRandomStockings();

        // A second handler on the same event; it sets the door sound's tweened volume to 0 through
        // DelayCall with zero delay.
        GameObject.FindWithTag("CutSceneScreen").GetComponent<CutSceneScreen>().OnCloseScreen += () =>
        {
            StartCoroutine(Actions.DelayCall(() =>
            {
                SoundTweenPortal tweenDoorEntranceSound = GameObject.Find("DoorPortal Floor-1 (0)").GetComponent<SoundTweenPortal>();
                tweenDoorEntranceSound.value = 0;
                tweenDoorEntranceSound.ApplyVolume();
            }, 0f));
            
        };

        // Make all npcs canBeWitness = false. 
        GameObject[] battleRoyaleNPCs = GameObject.FindGameObjectsWithTag("NPC");
        foreach (GameObject npcGO in battleRoyaleNPCs)
        {
            npcGO.GetComponent<NpcController>().canBeWitness = false;
        }
    }

    /// <summary>
    /// Timeline: at 0 s the target leaves its usable object, jumps to victimPos1, reports a murder
    /// at itself and plays the shocked animation; input is disabled and a pink fade shows. At 0.5 s
    /// the camera goes to anchor 1. At 1 s the target is sent to the waypoint. At 2.5 s comes a
    /// second fade. At 3 s camera, player and target move to anchor 2, teacherPos and victimPos2.
    /// At 5 s the destination is resent. At 6 s input returns. At 10 s MurderState patrol speed
    /// becomes 1.1.
    /// </summary>
    void player_OnWeaponEquiped(Weapon.WeaponType obj) {
        if (obj == Weapon.WeaponType.katana && !isWeaponPicked) {
            isWeaponPicked = true;
            NpcController target = GameObject.FindWithTag("Target").GetComponent<NpcController>();
            target.currenUsableObjectByNPC.StopUsing(target);
            target.transform.position = victimPos1.position;
            target.transform.rotation = victimPos1.rotation;
            target.GetAiEventsDetector().OnMurder(target.transform);
            target.anim.Play(HashIDs.Instance().shoked2);
            StartCoroutine(Actions.DelayCall(() =>{
                // SetDestination is skipped when the agent is missing or inactive, since Unity
                // only accepts it on an active agent.
                if (target.navMeshAgent != null && target.navMeshAgent.isActiveAndEnabled) target.navMeshAgent.SetDestination(waypoint.transform.position);
                target.anim.ResetTrigger(HashIDs.Instance().Terrified);
            }, 1f));
            StartCoroutine(Actions.DelayCall(() =>{
                // Resent after the 3 s move of the target to victimPos2.
                if (target.navMeshAgent != null && target.navMeshAgent.isActiveAndEnabled) target.navMeshAgent.SetDestination(waypoint.transform.position);
            }, 5f));
            player.IsInputEnabled = false;
            HUD.Instance().ShowPinkFade();
            StartCoroutine(Actions.DelayCall(() => TouchCamera.Instance().SetCameraForDialog(true, cameraPos1), 0.5f));
            StartCoroutine(Actions.DelayCall(() => HUD.Instance().ShowPinkFade(), 2.5f));
            StartCoroutine(Actions.DelayCall(() => {
                TouchCamera.Instance().SetCameraForDialog(true, cameraPos2);
                player.transform.position = teacherPos.position;
                player.transform.rotation = teacherPos.rotation;
                target.anim.ResetTrigger(HashIDs.Instance().Terrified);
                target.anim.Play(HashIDs.Instance().Idle);
                target.transform.position = victimPos2.position;
                target.transform.rotation = victimPos2.rotation;
            }, 3f));
            StartCoroutine(Actions.DelayCall(() => { player.IsInputEnabled = true; 
                // The camera is first put at anchor 3, then dialog mode is turned off.
                TouchCamera.Instance().SetCameraForDialog(true, cameraPos3);
                TouchCamera.Instance().SetCameraForDialog(false);
            }, 6f));
            StartCoroutine(Actions.DelayCall(() => target.GetAiStates().GetBehaviour<MurderState>().patrolSpeed = 1.1f, 10f));
        }

    }
}
