/*
 * Besides the enum and its name lookups for prefab and icon paths, this holds the kill routine.
 * Each KillWith method passes Kill its attack and death animation hashes, a hit delay, a busy
 * time, a sharp flag and the weapon type. Kill turns both units to face each other, starts both
 * animations and changes the victim's state at once. After the hit delay it plays the weapon's
 * sound and a blood effect picked by sharpness. The returned busy time tells the caller how long
 * the killer is occupied.
 */
using UnityEngine;

// A weapon lying in the school, that the player walks into to pick it up. The WeaponType values
// index CharacterPrefabPreferences.weapons (0 = empty hands).
public class Weapon : MonoBehaviour
{
    public enum WeaponType
    {
        empty = 0,
        baseballBat = 1,
        shovel = 2,
        kitchenKnife = 3,
        katana = 4,
        axe = 5,
        hummer = 6,
        crowbar = 7,
        screwdriver = 8,
    }

    public WeaponType weaponType;

    // Big weapons cannot be hidden: switching to another one drops them on the floor.
    public static bool IsBigWeapon(WeaponType type) {
        // Shovel, kitchenKnife and screwdriver are not big, nor are empty hands.
        switch (type) {
        case WeaponType.baseballBat:
        case WeaponType.katana:
        case WeaponType.axe:
        case WeaponType.hummer:
        case WeaponType.crowbar:
            return true;
        default:
            return false;
        }
    }

    /// <summary>
    /// Base name shared by both paths; any value not listed, empty included, gives an empty string.
    /// </summary>
    private static string WeaponName(WeaponType type) {
        switch (type) {
        case WeaponType.baseballBat:
            return "bat";
        case WeaponType.shovel:
            return "shovel";
        case WeaponType.kitchenKnife:
            return "kitchen_knife";
        case WeaponType.katana:
            return "katana";
        case WeaponType.axe:
            return "axe";
        case WeaponType.hummer:
            return "hummer";
        case WeaponType.crowbar:
            return "crowbar";
        case WeaponType.screwdriver:
            return "screwdriver";
        default:
            return string.Empty;
        }
    }

    // Prefab of the pickup, empty for empty hands.
    public static string WeaponResourcePath(WeaponType type) {
        string name = WeaponName(type);
        // katana gives "Weapon/Weapon-katana"; an empty name gives an empty path instead of
        // "Weapon/Weapon-".
        return name == string.Empty ? string.Empty : "Weapon/Weapon-" + name;
    }

    // Sprite of the HUD weapon selector.
    public static string WeaponIconPath(WeaponType type) {
        string name = WeaponName(type);
        // axe gives "weapon-axe"; empty hands give "weapon-hand".
        return "weapon-" + (name == string.Empty ? "hand" : name);
    }

    public static float KillWithBat(BaseUnitController killer, Animator killerAnim, Transform target, HashIDs hash) {
        // Arguments after the hashes: the blow lands 0.9 s in, the killer is busy 3 s, and the
        // blood is blunt.
        return Kill(killer, killerAnim, target, hash.BatAttack, hash.DeadByBat, 0.9f, 3.0f, false, WeaponType.baseballBat);
    }

    public static float KillWithShovel(BaseUnitController killer, Animator killerAnim, Transform target, HashIDs hash) {
        return Kill(killer, killerAnim, target, hash.ShovelAttack, hash.DeadByShovel, 1.0f, 3.2f, false, WeaponType.shovel);
    }

    public static float KillWithKnife(BaseUnitController killer, Animator killerAnim, Transform target, HashIDs hash) {
        // Sharp, the fastest together with the screwdriver: the hit lands 0.7 s in, the killer is
        // busy 2.5 s.
        return Kill(killer, killerAnim, target, hash.KnifeAttack, hash.DeadByKnife, 0.7f, 2.5f, true, WeaponType.kitchenKnife);
    }

    public static float KillWithKatana(BaseUnitController killer, Animator killerAnim, Transform target, HashIDs hash) {
        // The katana reuses the knife's death clip.
        return Kill(killer, killerAnim, target, hash.KatanaAttack, hash.DeadByKnife, 0.8f, 3.0f, true, WeaponType.katana);
    }

    public static float KillWithAxe(BaseUnitController killer, Animator killerAnim, Transform target, HashIDs hash) {
        // The axe uses the shovel's death clip but the sharp blood effect.
        return Kill(killer, killerAnim, target, hash.AxeAttack, hash.DeadByShovel, 1.1f, 3.5f, true, WeaponType.axe);
    }

    public static float KillWithHummer(BaseUnitController killer, Animator killerAnim, Transform target, HashIDs hash) {
        // The slowest blow: the hit lands 1.2 s in, the killer is busy 3.5 s, with the bat's death
        // clip.
        return Kill(killer, killerAnim, target, hash.HummerAttack, hash.DeadByBat, 1.2f, 3.5f, false, WeaponType.hummer);
    }

    public static float KillWithCrowbar(BaseUnitController killer, Animator killerAnim, Transform target, HashIDs hash) {
        return Kill(killer, killerAnim, target, hash.CrowbarAttack, hash.DeadByBat, 0.9f, 3.0f, false, WeaponType.crowbar);
    }

    public static float KillWithScrewdriver(BaseUnitController killer, Animator killerAnim, Transform target, HashIDs hash) {
        return Kill(killer, killerAnim, target, hash.ScrewdriverAttack, hash.DeadByKnife, 0.6f, 2.5f, true, WeaponType.screwdriver);
    }

    // The killer plays its attack and the target its death: at the hit the blow sounds and blood
    // splashes; an NPC target dies (its ragdoll falls when the death clip ends), the player dies at once.
    // Returns how long the killer stays busy.
    private static float Kill(BaseUnitController killer, Animator killerAnim, Transform target, int attackHash,
                              int deathHash, float hitTime, float duration, bool isSharp, WeaponType type) {
        BaseUnitController victim = target != null ? target.GetComponent<BaseUnitController>() : null;
        // Returns 0 busy time for a missing killer, a target without BaseUnitController, or a dead
        // victim, so a second kill on the same target does nothing.
        if (killer == null || victim == null || !victim.IsAlive) {
            return 0;
        }
        Transform killerTransform = killer.cachedTransform;
        Transform victimTransform = victim.cachedTransform;
        // Each unit turns only around the vertical axis, keeping its own height.
        killerTransform.LookAt(new Vector3(victimTransform.position.x, killerTransform.position.y, victimTransform.position.z));
        victimTransform.LookAt(new Vector3(killerTransform.position.x, victimTransform.position.y, killerTransform.position.z));

        if (killerAnim != null) {
            killerAnim.SetTrigger(attackHash);
        }
        if (victim.anim != null) {
            victim.anim.Play(deathHash);
        }

        NpcController npc = victim as NpcController;
        PlayerController player = victim as PlayerController;
        // The victim's state changes now, not at hit time, so a kill started during the delay
        // fails the IsAlive check above.
        if (npc != null) {
            npc.Die(duration);
        } else {
            player.StopDragOnDeath();
            player.IsInputEnabled = false;
            player.IsAlive = false;
        }

        // Sound and blood wait hitTime seconds on a coroutine run by the killer.
        killer.StartCoroutine(Actions.DelayCall(() => {
            PlayHit(killer.characterSound, type);
            // Blood appears 1.2 units above the victim's origin, pointed along the killer's
            // facing.
            Vector3 bloodPosition = victimTransform.position + Vector3.up * 1.2f;
            Quaternion bloodRotation = Quaternion.LookRotation(killerTransform.forward);
            if (isSharp) {
                Effects.Blood2(bloodPosition, bloodRotation);
            } else {
                Effects.Blood1(bloodPosition, bloodRotation);
            }
        }, hitTime));
        return duration;
    }

    private static void PlayHit(CharacterSound sound, WeaponType type) {
        if (sound == null) {
            return;
        }
        // Each weapon has its own hit clip; empty hands play nothing.
        switch (type) {
        case WeaponType.baseballBat:
            sound.PlayHitBat();
            break;
        case WeaponType.shovel:
            sound.PlayHitShovel();
            break;
        case WeaponType.kitchenKnife:
            sound.PlayHitKnife();
            break;
        case WeaponType.katana:
            sound.PlayHitKatana();
            break;
        case WeaponType.axe:
            sound.PlayHitAxe();
            break;
        case WeaponType.hummer:
            sound.PlayHitHammer();
            break;
        case WeaponType.crowbar:
            sound.PlayHitCrowbar();
            break;
        case WeaponType.screwdriver:
            sound.PlayHitScrewdrive();
            break;
        }
    }
}
