/*
 * Sets up the home scene. On Start it turns off the HUD, input, the follow camera and ambient
 * occlusion, then seats the player under a fixed camera. In school mode the player holds a cup; in
 * nightmare mode, a book. StartChapter either loads level 1 at once or hands control back. In that
 * case it tags the door or bed as the exit, adds a task icon and moves the player to a spawn point
 * with a thought bubble. The player's OnStartGame event runs StartGame, which lowers the mixer's
 * cut-off frequency and loads level 1. The parity of LevelToContinue chooses between nightmare and
 * school, and that choice also sets the directional light colour.
 */
using UnityEngine;
using System.Collections;

public class InitLevel0 : MonoBehaviour  
{
	private PlayerController player;
	private Transform spawnPosNightmare;
	private Transform spawnPosChapter;
	private Transform spawnPosDoor;
	/// <summary>
	/// 0 for the school pose, 1 for the nightmare pose, as set in PlaceCharacter.
	/// </summary>
	private int characterPlace;

	private GameObject doorMarker;
	private GameObject bedMarker;

	private GameObject hud;
	/// <summary>
	/// Holds the last task icon that PrepareDoor created.
	/// </summary>
	private GameObject icon;

	void Start () 
	{
		RenderSettings.ambientIntensity = 0.7f;

		// Markers are found before PlaceCharacter(true), because PrepareDoor(false) deactivates
		// them.
		doorMarker = GameObject.Find("marker_door");
		bedMarker = GameObject.Find("marker_bed");

		// Init must come first, because PlaceCharacter uses the player and the hud that it fills.
		Init();
		PlaceCharacter(true);
	}
	
	void Init()
	{
		player = GameObject.FindWithTag("Player").GetComponent<PlayerController>();
		// StartGame removes this handler again before the level loads.
		player.OnStartGame += StartGame;

		hud = HUD.Instance().gameObject;
		hud.SetActive(false);
		player.IsInputEnabled = false;

		spawnPosChapter = GameObject.Find("PlayerSpawnPosition").transform;
		spawnPosNightmare = GameObject.Find("PlayerSpawnPositionNightmare").transform;
		spawnPosDoor = GameObject.Find("PlayerSpawnPositionDoor").transform;

		Camera.main.GetComponent<FancyCamera>().enabled = false;
		
		foreach(UnityStandardAssets.ImageEffects.ScreenSpaceAmbientOcclusion effect in Camera.main.GetComponents<UnityStandardAssets.ImageEffects.ScreenSpaceAmbientOcclusion>()) {
			effect.enabled = false;
		}
	}

	public void StartChapter() {

		// When LevelIndex is 1, the scene skips the walk-around and starts at once.
		if (GameController.LevelIndex == 1) {
			StartGame ();	
		}
		else
		{
			hud.SetActive(true);
			player.IsInputEnabled = true;
			GameController.Instance().PauseGame(false);
			// The exit object is tagged and given its icon before the player is moved off the
			// seat.
			PrepareDoor(true);
			PlaceCharacter(false);
		}
	}

	void PlaceCharacter(bool value)
	{
		if(value)
		{
			PrepareDoor(false);

			characterPlace = IsNightmare() ? 1 : 0;

			// Kinematic while seated, so physics cannot move the posed player. The else branch
			// turns this off again.
			player.transform.GetComponent<Rigidbody>().isKinematic = true;

			switch(characterPlace)
			{
				case 0:		// School
					player.anim.Play(HashIDs.Instance().Sit);
					player.anim.SetBool(HashIDs.Instance().SitDrink, true);
					player.transform.position		= new Vector3(35.6f, -3.63f, -49.9f);
					player.transform.rotation		= Quaternion.Euler(0, -10, 0);
					player.CurrentAppearance.handItems[(int)CharacterPrefabPreferences.HandItems.cup].SetActive(true);
					Camera.main.transform.position	= GameObject.Find("CameraPos-1").transform.position;
					Camera.main.transform.rotation	= GameObject.Find("CameraPos-1").transform.rotation;
					break;
				case 1:		// Nightmare
					player.anim.Play(HashIDs.Instance().Sit);
					player.anim.SetBool(HashIDs.Instance().SitRead, true);
					player.transform.position		= new Vector3(43.23f, -3.61f, -54.97f);
					player.transform.rotation		= Quaternion.Euler(0, -10, 0);
					player.CurrentAppearance.handItems[(int)CharacterPrefabPreferences.HandItems.book].SetActive(true);
					Camera.main.transform.position	= GameObject.Find("CameraPos-2").transform.position;
					Camera.main.transform.rotation	= GameObject.Find("CameraPos-2").transform.rotation;
					break;
			}

		}
		else
		{
			Transform spawnPoint;
			Transform cameraPos;

			// Spawn choice: once the game has started, nightmare spawns at the door and school at
			// the nightmare spawn. Before that, nightmare uses the nightmare spawn and school uses
			// the chapter spawn.
			if(GameController.IsGameStarted)
			{
				spawnPoint = IsNightmare() ? spawnPosDoor : spawnPosNightmare;
			}
			else
			{
				spawnPoint 	= IsNightmare() ? spawnPosNightmare : spawnPosChapter;
			}

			// Camera choice follows the same table: started gives 3b for nightmare and 2b for
			// school; not started gives 2b for nightmare and 1b for school.
			if(GameController.IsGameStarted)
			{
				cameraPos = IsNightmare() ? GameObject.Find("CameraPos-3b").transform : GameObject.Find("CameraPos-2b").transform;
			}
			else
			{
				cameraPos = IsNightmare() ? GameObject.Find("CameraPos-2b").transform : GameObject.Find("CameraPos-1b").transform;
			}

			player.transform.GetComponent<Rigidbody>().isKinematic = false;

			player.anim.SetBool(HashIDs.Instance().SitDrink, 	false);
			player.anim.SetBool(HashIDs.Instance().SitRead, 	false);

			player.CurrentAppearance.handItems[(int)CharacterPrefabPreferences.HandItems.book].SetActive(false);
			player.CurrentAppearance.handItems[(int)CharacterPrefabPreferences.HandItems.cup].SetActive(false);

			player.anim.Play(HashIDs.Instance().idle);
			player.transform.position		= spawnPoint.position;
			player.transform.rotation		= spawnPoint.rotation;
			Camera.main.transform.position	= cameraPos.transform.position;
			Camera.main.transform.rotation	= cameraPos.transform.rotation;
			
			Camera.main.GetComponent<FancyCamera>().enabled = true;
			
			player.PrepareJoystickCamera();

			if(GameController.IsGameStarted)
			{
				// The key is built from lastPlayedLevel. For example, 5 gives
				// "ui.home_thoughts_5".
				player.HearedTalk("ui.home_thoughts_" + GameController.lastPlayedLevel, player.gameObject, SpeechBubble.white, SpeechBubble.BubbleType.thought, false);
			}
			else
			{
				player.HearedTalk(IsNightmare() ? "ui.home_thoughts_1_nightmare" : "ui.home_thoughts_1_school", player.gameObject, SpeechBubble.white, SpeechBubble.BubbleType.thought, false);
			}
			
		}

		// Shadow changer
		if(IsNightmare())
		{
			// Nightmare mode gets a dark grey light; school mode gets a warm near-white one.
			GameObject.Find("Mobile Directional light").GetComponent<Light>().color = new Color(0.117647f, 0.117647f, 0.117647f);
		}
		else
		{
			GameObject.Find("Mobile Directional light").GetComponent<Light>().color = new Color(0.964705f, 0.956862f, 0.894117f);
		}
	}

	void StartGame()
	{
		SoundController.Instance.source.loop = false;

		// The tween sweeps the cut-off from 2000 to 10 over 5 s. It runs on SoundController rather
		// than on this component, so it is not tied to this object's lifetime.
		SoundController.Instance.StartCoroutine(TweenSound(2000f, 10f, 5f));

		player.OnStartGame -= StartGame;
		GameController.LoadLevel(1);
	}

	void PrepareDoor(bool value)
	{
		// false untags both exits and hides their markers. true activates only the door or only
		// the bed, depending on the mode.
		if(!value)
		{
			GameObject.Find("DoorCollider").tag = "Untagged";
			GameObject.Find("Bed_00").tag = "Untagged";

			doorMarker.SetActive(false);
			bedMarker.SetActive(false);
		}
		else if(IsNightmare())
		{
			GameObject bed = GameObject.Find("Bed_00");
			bed.tag = "StartGameBed";

			bedMarker.SetActive(true);

			icon = HUD.Instance().AddTaskIcon(bed, 2, "continueicon");
		}
		else
		{
			GameObject door = GameObject.Find("DoorCollider");
			door.tag = "StartGameDoor";

			doorMarker.SetActive(true);

			icon = HUD.Instance().AddTaskIcon(door, 2, "continueicon");
		}
	}
	
	private bool IsNightmare()
	{
		// Even values mean nightmare. For example, 4 gives nightmare and 3 gives school.
		return (GameController.LevelToContinue % 2 == 0); 
	}

	/// <summary>
	/// Moves linearly at (from - to) / time units per second. From 2000 to 10 over 5 s, that is 398
	/// per second. The value is written before the loop test, so the last write can go slightly
	/// past to. If from equals to, nothing is written.
	/// </summary>
	private IEnumerator TweenSound(float from, float to, float time) {
		float current = from;
		bool isFromBigger = from > to;
		while((isFromBigger && current > to) || (!isFromBigger && current < to)) {
			current = isFromBigger ? current - Time.deltaTime / time * (from - to) : current + Time.deltaTime / time * (to - from);
			SoundController.Instance.audioMixer.SetFloat("CutOffFreq", current);
			yield return new WaitForEndOfFrame();
		}
	}
}
