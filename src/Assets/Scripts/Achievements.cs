/*
 * Each public Unlock wrapper passes an id to Unlock, which sends it to Play Games at once when
 * signed in and otherwise adds it, without duplicates, to pending; OnSignedIn sends the kept ids
 * later.
 */
using System.Collections.Generic;
using Prime31;
using UnityEngine;

// Play Games achievements. An unlock made while signed out waits until the player signs in.
public static class Achievements
{
	public const string DRINK_TEA = "achievement_drink_tea";
	public const string KILL_IN_TOILET = "achievement_kill_in_toilet";
	public const string PUSH_OFF_THE_ROOF = "achievement_push_off_the_roof";
	public const string SMOKING_KILLS = "achievement_smoking_kills";
	// chapter N passed: LEVEL_PASSED_PREFIX + N (1..9)
	public const string LEVEL_PASSED_PREFIX = "achievement_chapter_passed_";

	static List<string> pending;

	public static void UnlockDrinkTea()
	{
		Unlock(DRINK_TEA);
	}

	public static void UnlockKillInToilet()
	{
		Unlock(KILL_IN_TOILET);
	}

	public static void UnlockPushOffTheRoof()
	{
		Unlock(PUSH_OFF_THE_ROOF);
	}

	public static void UnlockSmokingKills()
	{
		Unlock(SMOKING_KILLS);
	}

	public static void UnlockLevelPassed(int level)
	{
		// Levels outside 1..LEVELS_QUANTITY are ignored; level 3 gives the id
		// achievement_chapter_passed_3.
		if (level < 1 || level > GameController.LEVELS_QUANTITY)
			return;
		Unlock(LEVEL_PASSED_PREFIX + level);
	}

	static void Unlock(string id)
	{
		// The first call creates the list and subscribes to the sign-in event, so the handler is
		// added only once.
		if (pending == null)
		{
			pending = new List<string>();
			GPGManager.authenticationSucceededEvent += OnSignedIn;
		}

		if (PlayGameServices.isSignedIn())
		{
			Debug.Log("Achievement unlocked: " + id);
			PlayGameServices.unlockAchievement(id, true);
		}
		else if (!pending.Contains(id))
		{
			Debug.Log("Achievement kept until sign-in: " + id);
			pending.Add(id);
		}
	}

	static void OnSignedIn(string playerId)
	{
		// Works on a copy so that pending is already empty while the kept ids are being sent.
		List<string> ids = new List<string>(pending);
		pending.Clear();
		foreach (string id in ids)
		{
			PlayGameServices.unlockAchievement(id, false);
		}
	}
}
