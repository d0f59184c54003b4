/*
 * Runs one level scene and keeps the static level-selection state that lives across scene loads.
 * Start builds the level from Resources in a fixed order: level objects, the player, NPCs from a
 * per-level XML file, then quest objects that need the parsed metadata. For any level other than
 * index 0, Start then starts the day clock behind an opening cut scene. Update moves the clock
 * forward while isGameInProgress is set. The three failure paths return early once that flag is
 * cleared, so only the first ending takes effect, and each ending reports to GameAnalytics and
 * then hands off to the HUD or to the next load. Static fields such as LevelIndex, lastPlayedLevel
 * and canShowAds carry choices from one scene into the next Start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;

public class GameController : MonoBehaviour {

    private const int SENPAI_ID = 12;
    /// <summary>
    /// These are raised by SetSchedule, NotifyNpcDied, UpdateNotHiddenBodyCount and PauseGame. Each
    /// is checked for null first, so firing one with no listeners does nothing.
    /// </summary>
    public event System.Action<DaySchedule> OnDayScheduleChanged;
    public event System.Action<NpcController> OnNpcDied;
    public event System.Action<int, int> OnBodyCountChanged;
    public event System.Action<bool> OnPause;

    public enum DaySchedule
    {
        beforeLessons = 0,
        lessons = 1,
        afterLessons = 2,
        timeGoHome = 3,
        dayEnd = 4
    }

    public const int LEVELS_QUANTITY = 9;
    public const int FREE_LEVELS_QUANTITY = 5;

    /// <summary>
    /// Recomputed from scratch by UpdateNotHiddenBodyCount as a sum over all Grave objects, not
    /// kept as a running tally.
    /// </summary>
    public int HiddenBodies
    {
        get;
        set;
    }

    /// <summary>
    /// Goes up by one on each NotifyNpcDied call and is sent together with HiddenBodies to
    /// OnBodyCountChanged.
    /// </summary>
    public int DeadNpcCount
    {
        get;
        set;
    }

    /// <summary>
    /// Set by LevelPassed and used up by the next Start, which clears it before showing ads, so ads
    /// show once per passed level.
    /// </summary>
    public static bool canShowAds = false;
    private static int levelIndex = 0;
    public static int lastPlayedLevel = 0;
    /// <summary>
    /// Number of playable levels: 5 while Account reports ads enabled, otherwise 9. LevelIndex and
    /// LevelToContinue both cap their values at it.
    /// </summary>
    public static int levelsQuantity {
        get
        {
            return Account.IsAdsEnabled ? FREE_LEVELS_QUANTITY : LEVELS_QUANTITY;
        }
    }
    public static int LevelIndex {
        get
        {
            return levelIndex;
        }

        set
        {
            // lastPlayedLevel keeps the uncapped value and is never set to 0, so going back to the
            // menu with LevelIndex = 0 keeps it. Example with ads enabled: setting 7 stores
            // lastPlayedLevel 7 but levelIndex 5. Only the upper bound is capped.
            if (value != 0) lastPlayedLevel = value;
            levelIndex = value>levelsQuantity ? levelsQuantity : value;
        }
    }
    public static int LevelToContinue {
        get
        {
            // Uses the last played level first. Otherwise it takes the level after the highest
            // passed one, capped at levelsQuantity. Example: lastPlayedLevel 0, LevelsPassed 5 and
            // ads enabled give 6 > 5, so the result is 5.
            return lastPlayedLevel != 0 ? lastPlayedLevel : Account.LevelsPassed + 1 > levelsQuantity ? levelsQuantity : Account.LevelsPassed + 1;
        }
    }
    public static bool IsGameStarted { get; set; }

    public LevelMeta levelMeta;
    /// <summary>
    /// Seconds for each DaySchedule stage, indexed by the enum value. UpdateSchedule reads indices
    /// 0 to 4, so the array needs at least five entries.
    /// </summary>
    public int[] dayScheduleDurations;
    /// <summary>
    /// Scaled game time since the level started. Update adds to it only while isGameInProgress is
    /// set, and the game-over analytics report it.
    /// </summary>
    public float timeSinceDayStart = 0;
    public float dayDuration = 0;
    public bool isGameInProgress = false;
    public ConditionsController conditionsController;
    private DaySchedule daySchedule;
    public static AsyncOperation loadingOperation;
    public List<int> witnessIds = new List<int>();

    /// <summary>
    /// Searches for the controller by tag on every call instead of caching it, so a caller that
    /// uses it several times repeats the search.
    /// </summary>
    public static GameController Instance()
    {
        return GameObject.FindWithTag("GameController").GetComponent<GameController>();
    }
    
	void Start () {
        try
        {
            // Resets both the time scale and the static PrevTimeScale, in case the previous scene
            // left the game paused.
            Time.timeScale = PrevTimeScale = 1;
            LoadLevelObjects();
            LoadPlayer();
            // LoadNPCs must run before LoadQuests, because it fills levelMeta, which LoadQuests
            // reads for the goal texts.
            LoadNPCs();
            LoadQuests();
            // A separate copy, so changes made during play do not reach Account.WitnessIds until
            // LevelPassed writes them back.
            witnessIds = new List<int>();
            foreach (var id in Account.WitnessIds) witnessIds.Add(id);

            // Index 0 is the main menu, which LoadMainMenu sets, so the day clock and opening cut
            // scene 1 start only in a real level. HideCutScene unpauses the game when the cut
            // scene closes.
            if (levelIndex != 0)
            {
                foreach (var t in dayScheduleDurations)
                {
                    dayDuration += t;
                }
                isGameInProgress = true;
                ShowCutScene(LevelIndex, 1, HideCutScene);
            }
            if (canShowAds)
            {
                canShowAds = false;
                AdsController.ShowAds();
            }
        }
        catch (System.Exception ex)
        {
            // Any failure skips the rest of Start. The exception is sent as a Unity Analytics
            // event keyed by the exception text, then logged, and it is not rethrown.
            Dictionary<string, object> p = new Dictionary<string, object>();
            p.Add(ex.ToString(), ex.StackTrace);
            UnityEngine.Analytics.Analytics.CustomEvent("Exception in GameController.Start()", p);
            Debug.Log(ex);
        }
    }
	
	// Update is called once per frame
	void Update () {
	    if (isGameInProgress){
            // Time.deltaTime is scaled, so while PauseGame holds timeScale at 0 the clock does not
            // move.
            timeSinceDayStart += Time.deltaTime;
        }
	}
    /// <summary>
    /// Static, so the remembered scale lasts across scene loads until Start resets it.
    /// </summary>
    private static float PrevTimeScale = 1;
    public void PauseGame(bool isPaused)
    {
        // The scale is remembered only when pausing from a running state, so a second pause does
        // not overwrite it with 0. Example: at scale 1, a pause stores 1 and sets 0; a second
        // pause keeps 1; unpausing restores 1.
        PrevTimeScale = isPaused && Time.timeScale != 0 ? Time.timeScale : PrevTimeScale;
        Time.timeScale = isPaused ? 0 : PrevTimeScale;
        ShowCursor(isPaused);
        if (OnPause != null) OnPause(isPaused);
    }
    public DaySchedule GetShedule() {
        return daySchedule;
    }
    private void SetSchedule(DaySchedule value) {
        Debug.Log("Set:" + value);
        daySchedule = value;
        if (OnDayScheduleChanged != null) OnDayScheduleChanged(daySchedule);
    }
    /// <summary>
    /// Coroutine that steps from beforeLessons through timeGoHome, waiting out each stage's
    /// duration before moving on, then waits the dayEnd duration and calls DayEnd. WaitForSeconds
    /// uses scaled time, so pausing makes the day last longer. If the level has already ended,
    /// DayEnd stops at its own guard.
    /// </summary>
    public IEnumerator UpdateSchedule() {
        if (!isGameInProgress) yield break;
        SetSchedule(DaySchedule.beforeLessons);
        while (daySchedule < DaySchedule.dayEnd) {
            yield return new WaitForSeconds(dayScheduleDurations[(int)daySchedule]);
            SetSchedule((DaySchedule)((int)daySchedule + 1));
        }
        yield return new WaitForSeconds(dayScheduleDurations[(int)daySchedule]);
        DayEnd();
    }
    /// <summary>
    /// Works like CaughtByTeacher and SenpaiScared. The isGameInProgress guard lets only the first
    /// ending act; it plays the failure sound, turns off input, shows a localized message and opens
    /// the game-over pause screen after 3 seconds.
    /// </summary>
    private void DayEnd() {
        if (!isGameInProgress) return;
        isGameInProgress = false;
        GameObject.FindWithTag("Player").GetComponent<PlayerController>().characterSound.PlayLevelFailed();
        GameObject.FindWithTag("Player").GetComponent<PlayerController>().IsInputEnabled = false;
        ScreenController.Instance().ShowDialogLabel(I18n.GetString("ui.dialog.day_end"));
        StartCoroutine(Actions.DelayCall(() => {
            OnRestrartDay();
        }, 3));
        HUD.Instance().joystick.Reset();
        GameAnalytics.LogOnGameOverTimeOver();
    }

    public void CaughtByTeacher()
    {
        // Once the flag is cleared, a later failure or DayEnd returns at its guard.
        if (!isGameInProgress) return;
        isGameInProgress = false;
        GameObject.FindWithTag("Player").GetComponent<PlayerController>().characterSound.PlayLevelFailed();
        GameObject.FindWithTag("Player").GetComponent<PlayerController>().IsInputEnabled = false;
        ScreenController.Instance().ShowDialogLabel(I18n.GetString("ui.dialog.kills_busted"));
        StartCoroutine(Actions.DelayCall(() => {
            OnRestrartDay();
        }, 3));
        HUD.Instance().joystick.Reset();
        GameAnalytics.LogOnGameOverTeacherCaught();
    }

    public void SenpaiScared()
    {
        if (!isGameInProgress) return;
        isGameInProgress = false;
        GameObject.FindWithTag("Player").GetComponent<PlayerController>().characterSound.PlayLevelFailed();
        GameObject.FindWithTag("Player").GetComponent<PlayerController>().StopDragOnDeath();
        GameObject.FindWithTag("Player").GetComponent<PlayerController>().IsInputEnabled = false;
        // Closes an open exam screen, if there is one, before the message is shown.
        if (ScreenController.Instance().GetExamScreen() != null) ScreenController.Instance().GetExamScreen().CloseTest();
        ScreenController.Instance().ShowDialogLabel(I18n.GetString("ui.dialog.senpai_scared"));
        StartCoroutine(Actions.DelayCall(() => {
            OnRestrartDay();
        }, 3));
        HUD.Instance().joystick.Reset();
        GameAnalytics.LogOnGameOverScaredLove();
    }
    /// <summary>
    /// delay is the wait before cut scene 2 plays. Closing that cut scene calls LoadNextLevel.
    /// </summary>
    public void LevelPassed(float delay) {
        canShowAds = true;
        isGameInProgress = false;
        // Progress only rises, so replaying an earlier level leaves LevelsPassed as it was.
        if (levelIndex > Account.LevelsPassed) Account.LevelsPassed = levelIndex;
        // The witness list is saved only on odd levels. On even levels the list gathered during
        // play is dropped.
        if (!IsNightmare()) {
            Account.WitnessIds = new List<int>();
            foreach (var id in witnessIds) Account.WitnessIds.Add(id);
        }
        Account.GiveRewardForPassedLevel(LevelIndex);
        Achievements.UnlockLevelPassed(levelIndex);        

        StartCoroutine(Actions.DelayCall(() => {
            ShowCutScene(LevelIndex, 2, LoadNextLevel);
        }, delay));
        GameAnalytics.LogOnGameOverSuccess();
    }

    public static bool IsNightmare() {
        // True for even indices, including 0; for example 2, 4, 6 and 8.
        return LevelIndex % 2 == 0;
    }

    private void OnRestrartDay()
    {
        HUD.Instance().ShowPauseScreenGameOver();
    }

    public void NotifyNpcDied(NpcController npcController)
    {
        // Listeners see the NPC before DeadNpcCount goes up and before the body-count event fires.
        if (OnNpcDied != null) OnNpcDied(npcController);
        DeadNpcCount++;
        UpdateNotHiddenBodyCount();
        CheckAchievementSmokingKills(npcController);
    }

    private void CheckAchievementSmokingKills(NpcController obj)
    {
        // Unlocks only when the dying NPC was using a talk bench set to the smoke sit animation.
        if (obj != null && obj.currenUsableObjectByNPC != null)
        {
            UsableTalkBench bench = obj.currenUsableObjectByNPC.GetComponent<UsableTalkBench>();
            if (bench!=null && bench.sitAnimationType == UsableTalkBench.SitAnimationType.smoke)
            {
                Achievements.UnlockSmokingKills();
            }
        }
    }

    public static void LoadLevel(int index)
    {
        Debug.Log("******************");
        Debug.Log("LevelIndex=" + LevelIndex);
        Debug.Log("lastPlayedLevel=" + GameController.lastPlayedLevel);
        // Application.loadedLevel is the scene active now, before the load below finishes.
        GameController.IsGameStarted = Application.loadedLevel==1 && lastPlayedLevel<=levelsQuantity;
        // A static coroutine needs a MonoBehaviour to run on, so the loading screen's component
        // hosts it.
        ScreenController.Instance().ShowLoadingScreen().GetComponent<MonoBehaviour>().StartCoroutine(LoadALevel(index));
        if (index != 0)
        {
            // Logs the static LevelIndex, not index, so the event reports whatever LevelIndex
            // holds at this moment.
            GameAnalytics.LogOnGameStart();
        }
    }

    static IEnumerator LoadALevel(int index) {        
        // Stored in a public static field, so other code can read it while the scene loads.
        loadingOperation = Application.LoadLevelAsync(index);
        yield return loadingOperation;
    }

    /// <summary>
    /// Needs an object tagged PlayerSpawnPosition in the scene; the player prefab takes its
    /// position and rotation.
    /// </summary>
    void LoadPlayer() {
        GameObject player = Instantiate(Resources.Load("Player") as GameObject);
        GameObject playerSpawn = GameObject.FindWithTag("PlayerSpawnPosition");
        player.transform.position = playerSpawn.transform.position;
        player.transform.rotation = playerSpawn.transform.rotation;
    }

    void LoadNPCs()
    {
        // Level 3 reads the Resources asset "Levels/level3" (lowercase). Its XML text becomes a
        // LevelMeta, and each NPC it lists is spawned.
        TextAsset textAsset = (TextAsset)Resources.Load(string.Format("Levels/level{0}", LevelIndex), typeof(TextAsset));
        StringReader stringReader = new StringReader(textAsset.text);
        levelMeta = (LevelMeta)new XmlSerializer(typeof(LevelMeta)).Deserialize(stringReader);
        foreach (var npc in levelMeta.npcs){
                NpcController.SpawnNpc(npc);
        }
    }

    void LoadQuests(){
        string path = string.Format("Quests/Level{0}", LevelIndex);
        GameObject[] allObjects = Resources.LoadAll<GameObject>(path);
        foreach (GameObject go in allObjects) Instantiate(go);
        // The object tagged Quests is looked up after the instantiation above, so it can come from
        // those prefabs.
        conditionsController = GameObject.FindWithTag("Quests").GetComponent<ConditionsController>();
        // The goal title is passed as it is, and the goal info after localization.
        if (conditionsController!=null) conditionsController.Init(this, levelMeta.levelGoalTitle, I18n.GetString(levelMeta.levelGoalInfo));
    }

    void LoadLevelObjects() {
        string path = string.Format("LevelObjects/Level{0}", LevelIndex);
        GameObject[] allObjects = Resources.LoadAll<GameObject>(path);
        foreach (GameObject go in allObjects)
        {
            GameObject clone = Instantiate(go);
            // Removes the "(Clone)" suffix that Instantiate adds, so "Door(Clone)" becomes "Door"
            // and the instance keeps its prefab's name.
            clone.name = clone.name.Substring(0, clone.name.LastIndexOf("(Clone)"));
        }
        string platformFolder = "Mobile";
        // Second pass for objects kept in a platform folder. {1} is that folder, so level 3 gives
        // "Mobile/Level3/".
        allObjects = Resources.LoadAll<GameObject>(string.Format("{1}/Level{0}/", LevelIndex, platformFolder));
        foreach (GameObject go in allObjects)
        {
            GameObject clone = Instantiate(go);
            clone.name = clone.name.Substring(0, clone.name.LastIndexOf("(Clone)"));
        }
    }

    public void UpdateNotHiddenBodyCount()
    {
        // Recounts every Grave on each call, then reports the hidden and dead totals together.
        GameObject[] graves = GameObject.FindGameObjectsWithTag("Grave");
        HiddenBodies = 0;
        foreach (GameObject grave in graves)
        {
            HiddenBodies += grave.GetComponent<Grave>().GetBodyCount();
        }     

        if (OnBodyCountChanged != null) OnBodyCountChanged(HiddenBodies, DeadNpcCount);   
    }

    public static void OpenFacebook()
    {
        Application.OpenURL("https://www.facebook.com/SampleStudio");
    }

    public static void OpenTwitter()
    {
        Application.OpenURL("https://twitter.com/SampleStudio");
    }

    public static void OpenYoutube()
    {
        Application.OpenURL("https://www.youtube.com/channel/SAMPLE_CHANNEL_ID");
    }

    /// <summary>
    /// Example: level 3 with id 1 loads "Screens/CutScenes/CutScene-3-1". The game stays paused and
    /// the HUD hidden until the screen's OnCloseScreen runs action.
    /// </summary>
    void ShowCutScene(int level, int id, System.Action action) {
        Instance().PauseGame(true);
        HUD.Instance().EnableHUDForPause(false);
        GameObject go = ScreenController.Instance().LoadScreen(string.Format("Screens/CutScenes/CutScene-{0}-{1}", level, id));
        go.GetComponent<CutSceneScreen>().OnCloseScreen += action;
    }

    public void HideCutScene()
    {
        Instance().PauseGame(false);
        HUD.Instance().EnableHUDForPause(true);
    }

    ///  ---- LEVEL FLOW ----

    public static void LoadMainMenu() {
        ShowCursor(true);
        // Setting 0 leaves lastPlayedLevel as it is, so LevelToContinue still points at the level
        // that was reached.
        LevelIndex = 0;
        LoadLevel(0);
        SoundController.Instance.SetMood(SoundController.SoundMood.storyTellingTheme, true);
    }
    public static void ShowCursor(bool value) {
    }
    /// <summary>
    /// Incrementing first stores the next level in lastPlayedLevel; LoadMainMenu then sets
    /// LevelIndex to 0 and loads the menu. Example: after level 3, lastPlayedLevel becomes 4, so
    /// LevelToContinue returns 4.
    /// </summary>
    public static void LoadNextLevel()
    {
        LevelIndex++;
        LoadMainMenu();
    }
}
