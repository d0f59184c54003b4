/*
 * Drives the in-game HUD. It turns keyboard, scroll and button input into C# events that other
 * components subscribe to, and redraws the action button, weapon icon, schedule countdown, coins
 * and target portrait when the player or game controller reports a change. It also spawns speech,
 * task and icon bubbles from Resources prefabs and parents them under itself. SignOnPlayersEvents
 * must supply the player before any path that reads it: pausing, showing the weapon selector, the
 * T key with a subscriber, and action states that name a target. Pausing hides most widgets and
 * relies on the pause screen's close callback to restore them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

public class HUD : MonoBehaviour
{
    private PlayerController player;
    private GameController gameController;
    /// <summary>
    /// Seconds elapsed in the current day schedule. UpdateScheduleLabel adds one each second, and
    /// OnDayScheduleChanged resets it.
    /// </summary>
    private float timeOfSchedule;
    public Joystick joystick;
    /// <summary>
    /// Last state from OnActionChanged. OnCooldownDialogBtn only applies its cooldown fill while
    /// this is dialog.
    /// </summary>
    private PlayerController.ActionButtonState currentActionValue;
    public UISprite actionButton;
    public GameObject actionButton2 = null;
    /// <summary>
    /// Cooldown fill for the dialog state, kept so OnActionChanged can apply it when the state
    /// later becomes dialog.
    /// </summary>
    private float actionButtonFillAmount = 1;
    public GameObject pauseButton;
    public UITexture fadePinkTexture;
    public UITexture portraitTexture = null;
    public UISprite portraitCross = null;
    public UISprite actionButtonIcon = null;
    public UISprite weaponComponentSprite;
    public UISprite taskIconSprite = null;
    public UIWidget taskLabelAnchor = null;
    public GameObject taskLabel = null;
    /// <summary>
    /// Maps each target to its one live speech or thought bubble, so a new bubble for the same
    /// target replaces the old one.
    /// </summary>
    public Dictionary<GameObject, GameObject> speechBubbleTargets = new Dictionary<GameObject, GameObject>();
    public event Action OnActionButtonClick;
    public event Action OnActionButton2Click;
    public event Action OnAttackButtonClick;
    public event Action OnUseButtonClick;
    public event Action<bool> OnSwitchWeapon;
    public UILabel dialogsLabel;
    public UILabel fpsLabel;
    public UILabel versionLabel;
    public UILabel scheduleLabel;
    public UILabel chatLogLabel;
    public UILabel actionButtonLabel = null;
    public UILabel targetNameLabel = null;
    public UILabel targetInfoLabel = null;
    public UILabel coinsLabel = null;
    public UILabel coinsPlusLabel = null;
    private Coroutine hideChat = null;

    /// <summary>
    /// Looks up the scene object named HUD on each call rather than caching it. Returns null when
    /// no such object exists.
    /// </summary>
    public static HUD Instance()
    {
        if (GameObject.Find("HUD") != null)
        {
            return GameObject.Find("HUD").GetComponent<HUD>();
        }
        return null;
    }

    /// <summary>
    /// SetWeaponSelectorActive(false) never reads the player, so it is safe to call here before
    /// SignOnPlayersEvents has run. The escape key is wired to PauseButtonClick, so it obeys the
    /// same guards as the on-screen button.
    /// </summary>
    void Start()
    {
        this.gameController = GameController.Instance();
        this.gameController.OnDayScheduleChanged += this.OnDayScheduleChanged;
        ScreenController.Instance().OnEscapePressed += this.PauseButtonClick;
        this.StartCoroutine(UpdateFPS());
        this.SetWeaponSelectorActive(false);
    }

    private void OnDayScheduleChanged(GameController.DaySchedule obj)
    {
        // Restarts the countdown in UpdateScheduleLabel for the new schedule.
        this.timeOfSchedule = 0;
    }

    private IEnumerator UpdateFPS()
    {
        while (true)
        {
            // The rate comes from the last frame alone, not an average. For example, a deltaTime
            // of 0.02 shows fps: 50.00.
            fpsLabel.text = "fps: " + (1.0f / Time.deltaTime).ToString("0.00");
            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// Shows the schedule label and moves the task label anchor down to make room. Both edges move
    /// by the same amount, so the widget keeps its height: a 30-pixel-tall widget slides down by 10
    /// + 30 = 40. The shift is applied again each time this coroutine is started.
    /// </summary>
    public IEnumerator UpdateScheduleLabel()
    {
        scheduleLabel.gameObject.SetActive(true);

        int offset = 10;
        taskLabelAnchor.bottomAnchor.absolute = taskLabelAnchor.bottomAnchor.absolute - offset - (int)taskLabelAnchor.localSize.y;
        taskLabelAnchor.topAnchor.absolute = taskLabelAnchor.topAnchor.absolute - offset - (int)taskLabelAnchor.localSize.y;

        while (true)
        {
            yield return new WaitForSeconds(1.0f);
            this.timeOfSchedule++;
            // Remaining time is the current schedule's duration minus elapsed seconds. For
            // example, a duration of 60 after 15 ticks shows 45. Once the result goes negative,
            // only the schedule name is shown.
            float time = this.gameController.dayScheduleDurations[(int)this.gameController.GetShedule()] - this.timeOfSchedule;
            scheduleLabel.text = I18n.GetString("ui.schedule." +
                this.gameController.GetShedule().ToString()) + " " +
                (time < 0 ? string.Empty : time.ToString());
        }
    }

    void Update()
    {
        // The handler check comes before the player check, so the player is only read when
        // something has subscribed.
        if (Input.GetKeyUp(KeyCode.T) && this.OnActionButton2Click != null && this.player.CanTeleportToGrave)
        {
            this.OnActionButton2Click();
        }
        if (Input.GetKeyUp(Account.GetKeyUse()) && this.OnUseButtonClick != null)
        {
            this.OnUseButtonClick();
        }
        if (Input.GetKeyUp(Account.GetKeySwitchWeapon()))
        {
            SwitchWeaponNext();
        }

        // A positive scroll selects the next weapon and a negative scroll the previous one; zero
        // does nothing.
        var scroll = Input.GetAxis("Mouse ScrollWheel");
        if (scroll > 0f)
        {
            SwitchWeaponNext();
        }
        else if (scroll < 0f)
        {
            SwitchWeaponPrev();
        }
    }

    /// <summary>
    /// Stores the player, which pausing, the weapon selector and the target-named action states
    /// read. It then subscribes to the player's action, weapon and cooldown changes.
    /// </summary>
    public void SignOnPlayersEvents(PlayerController player)
    {
        this.player = player;
        this.player.OnActionChanged += this.OnActionChanged;
        this.player.OnAction2Changed += this.OnAction2Changed;
        this.player.OnWeaponEquiped += this.OnWeaponEquiped;
        this.player.OnCooldownDialogBtn += this.OnCooldownDialogBtn;
    }

    void OnAction2Changed()
    {
        if (actionButton2 != null)
        {
        }
    }

    void OnCooldownDialogBtn(float value)
    {
        // Maps a cooldown value of 0 to 4 onto a fill of 1 down to 0. For example, 1 gives 0.75,
        // and 4 or more gives 0.
        this.actionButtonFillAmount = 1 - Mathf.Clamp01(value / 4f);
        if (this.currentActionValue == PlayerController.ActionButtonState.dialog)
        {
            this.actionButton.fillAmount = this.actionButtonFillAmount;
        }
        else
        {
            // Any state other than dialog always shows a full button.
            this.actionButton.fillAmount = 1;
        }
    }

    /// <summary>
    /// Hides the button for none and clears the label on every change. The target, dialog,
    /// deadTarget, senpai and pushRoof states read the NpcController on player.target to build the
    /// name key, so a target is needed for them. For example, id 7 gives npc.name.id7.
    /// </summary>
    void OnActionChanged(PlayerController.ActionButtonState value)
    {
        this.actionButton.gameObject.SetActive(value != PlayerController.ActionButtonState.none);
        this.currentActionValue = value;

        this.actionButtonLabel.text = string.Empty;

        switch (value)
        {
            case PlayerController.ActionButtonState.none:
                break;
            case PlayerController.ActionButtonState.weapon:
                this.actionButtonIcon.spriteName = "dragicon";
                break;
            case PlayerController.ActionButtonState.target:
                this.actionButtonIcon.spriteName = "takearms1";
                this.actionButtonLabel.text = I18n.GetString(string.Format("npc.name.id{0}", this.player.target.GetComponent<NpcController>().npcMeta.id));
                break;
            case PlayerController.ActionButtonState.dialog:
                this.actionButtonIcon.spriteName = "dialog";
                this.actionButtonLabel.text = I18n.GetString(string.Format("npc.name.id{0}", this.player.target.GetComponent<NpcController>().npcMeta.id));
                // Reapplies the stored cooldown, because the fill may have been reset to 1 while
                // another state was shown.
                this.actionButton.fillAmount = this.actionButtonFillAmount;
                break;
            case PlayerController.ActionButtonState.deadTarget:
                this.actionButtonIcon.spriteName = "dragicon";
                this.actionButtonLabel.text = I18n.GetString(string.Format("npc.name.id{0}", this.player.target.GetComponent<NpcController>().npcMeta.id));
                break;
            case PlayerController.ActionButtonState.stopDrag:
                this.actionButtonIcon.spriteName = "dontdrag";
                break;
            case PlayerController.ActionButtonState.senpai:
                this.actionButtonIcon.spriteName = "love";
                this.actionButtonLabel.text = I18n.GetString(string.Format("npc.name.id{0}", this.player.target.GetComponent<NpcController>().npcMeta.id));
                break;
            case PlayerController.ActionButtonState.grave:
                this.actionButtonIcon.spriteName = "dig";
                break;
            case PlayerController.ActionButtonState.changingCloth:
                this.actionButtonIcon.spriteName = "change";
                break;
            case PlayerController.ActionButtonState.playersDesk:
                this.actionButtonIcon.spriteName = "chair";
                break;
            case PlayerController.ActionButtonState.pushRoof:
                this.actionButtonIcon.spriteName = "takearms1";
                this.actionButtonLabel.text = I18n.GetString(string.Format("npc.name.id{0}", this.player.target.GetComponent<NpcController>().npcMeta.id));
                break;
            case PlayerController.ActionButtonState.teaDesk:
                this.actionButtonIcon.spriteName = "chair";
                break;
            case PlayerController.ActionButtonState.startGameDoor:
                this.actionButtonIcon.spriteName = "continueicon";
                break;
            case PlayerController.ActionButtonState.startGameBed:
                this.actionButtonIcon.spriteName = "continueicon";
                break;
            case PlayerController.ActionButtonState.shop:
                this.actionButtonIcon.spriteName = "change";
                break;
            default:
                break;
        }

        // Resizes the icon to its atlas sprite's size. This runs for none too, using whichever
        // sprite is current.
        this.actionButtonIcon.SetDimensions(this.actionButtonIcon.GetAtlasSprite().width, this.actionButtonIcon.GetAtlasSprite().height);
    }

    void OnWeaponEquiped(Weapon.WeaponType value)
    {
        // Sets and resizes the weapon icon. The selector still stays hidden unless the player has
        // a weapon in inventory.
        this.weaponComponentSprite.enabled = true;
        this.weaponComponentSprite.spriteName = Weapon.WeaponIconPath(value);
        this.weaponComponentSprite.SetDimensions(this.weaponComponentSprite.GetAtlasSprite().width, this.weaponComponentSprite.GetAtlasSprite().height);

        SetWeaponSelectorActive(true);
    }
    public void ActionButtonClick()
    {
        if (this.OnActionButtonClick != null)
            this.OnActionButtonClick();
    }

    public void ActionButton2Click()
    {
        if (this.OnActionButton2Click != null)
            this.OnActionButton2Click();
    }

    /// <summary>
    /// Replays the dialog label's alpha tween from its start on each call.
    /// </summary>
    public void NoDialog()
    {
        this.dialogsLabel.text = I18n.GetString("ui.hud.dialog");
        var alphaTween = this.dialogsLabel.GetComponent<TweenAlpha>();
        alphaTween.ResetToBeginning();
        alphaTween.PlayForward();
    }

    /// <summary>
    /// Does nothing while the pause button is hidden or no game is in progress, which also blocks
    /// repeated escape presses while paused. The close callback restores the HUD when the pause
    /// screen is dismissed.
    /// </summary>
    public void PauseButtonClick()
    {
        if (!this.pauseButton.active || !this.gameController.isGameInProgress)
        {
            return;
        }
        GameController.Instance().PauseGame(true);
        ScreenController.Instance().ShowPauseScreen(true, true, () =>
            {
                this.EnableHUDForPause(true);
            });
        this.EnableHUDForPause(false);
    }

    /// <summary>
    /// Pauses like PauseButtonClick but passes no close callback, so the HUD stays hidden until
    /// something else re-enables it.
    /// </summary>
    public void ShowPauseScreenGameOver()
    {
        GameController.Instance().PauseGame(true);
        ScreenController.Instance().ShowPauseScreen(true, false, null);
        this.EnableHUDForPause(false);
    }

    /// <summary>
    /// Restores the HUD when true and hides it when false. On restore, the action button is not
    /// shown directly: CheckActionButtonState on the player decides it.
    /// </summary>
    public void EnableHUDForPause(bool value)
    {
        if (value)
        {
            this.player.CheckActionButtonState();
        }
        else
        {
            this.actionButton.gameObject.SetActive(false);
            if (this.actionButton2 != null)
            {
                this.actionButton2.gameObject.SetActive(false);
            }
        }

        SetWeaponSelectorActive(value);
        // The schedule label and task widgets are faded through alpha, while the other elements
        // are deactivated.
        this.scheduleLabel.alpha = value ? 1 : 0;
        this.taskIconSprite.transform.parent.GetComponent<UIWidget>().alpha = value ? 1 : 0;
        if (this.taskLabel != null)
        {
            taskLabel.GetComponent<UILabel>().alpha = value ? 1 : 0;
        }
        this.fpsLabel.gameObject.SetActive(value);
        this.versionLabel.gameObject.SetActive(value);
        this.pauseButton.SetActive(value);
        this.joystick.transform.parent.gameObject.SetActive(value);
    }

    /// <summary>
    /// A request to show the selector becomes a hide when the player has no weapon in inventory. A
    /// request to hide never reads the player.
    /// </summary>
    void SetWeaponSelectorActive(bool value)
    {
        value = value ? player.HasWeaponInInventory() : false;
        this.weaponComponentSprite.transform.parent.gameObject.SetActive(value);
    }

    /// <summary>
    /// Raises OnSwitchWeapon with true for next; SwitchWeaponPrev passes false.
    /// </summary>
    public void SwitchWeaponNext()
    {
        if (this.OnSwitchWeapon != null)
            this.OnSwitchWeapon(true);
    }
    void SwitchWeaponPrev()
    {
        if (this.OnSwitchWeapon != null)
            this.OnSwitchWeapon(false);
    }

    public void UpdateCombatLog(string text)
    {

    }

    /// <summary>
    /// Any existing bubble for the target is destroyed first, keeping one per target. The type
    /// speech loads the speech prefab and any other type loads the thought prefab. Each bubble
    /// destroys itself after destroyDelay seconds, 5 by default. Its dictionary entry stays until
    /// the next bubble for that target replaces it.
    /// </summary>
    public void AddSpeechBubble(string text, GameObject target, Color color, SpeechBubble.BubbleType bubbleType, float destroyDelay = 5)
    {
        if (this.speechBubbleTargets.ContainsKey(target))
        {
            Destroy(this.speechBubbleTargets[target]);
            this.speechBubbleTargets.Remove(target);
        }
        var resourceName = bubbleType == SpeechBubble.BubbleType.speech ? "Screens/SpeechBubble" : "Screens/ThoughtBubble";
        var bubble = (GameObject)Instantiate(Resources.Load(resourceName));

        bubble.transform.parent = this.transform;
        bubble.GetComponent<SpeechBubble>().Init(text, target, color);
        this.speechBubbleTargets.Add(target, bubble);
        Destroy(bubble, destroyDelay);
    }

    /// <summary>
    /// A task label still present is faded out and destroyed once its tween ends, and the task icon
    /// fade is replayed. The reference is then cleared, so EnableHUDForPause skips it.
    /// </summary>
    public void AddTaskBubble(string text, GameObject target, SpeechBubbleWithTask.Icon icon)
    {
        if (taskLabel != null)
        {
            var tween = taskLabel.GetComponent<TweenAlpha>();
            tween.PlayForward();
            Destroy(taskLabel, tween.duration);
            var iconTween = taskIconSprite.GetComponent<TweenAlpha>();
            iconTween.ResetToBeginning();
            iconTween.PlayForward();

            taskLabel = null;
        }
        var resourceName = "Screens/TaskBubble";
        var bubble = (GameObject)Instantiate(Resources.Load(resourceName));
        bubble.transform.parent = this.transform;
        bubble.GetComponent<SpeechBubbleWithTask>().Init(text, target, icon);
    }

    /// <summary>
    /// Returns the spawned icon so the caller owns it and decides when to destroy it.
    /// </summary>
    public GameObject AddTaskIcon(GameObject target, float height, string stringPath)
    {
        var resourceName = "Screens/TaskIcon";
        var bubble = (GameObject)Instantiate(Resources.Load(resourceName));

        bubble.transform.parent = this.transform;
        bubble.GetComponent<TaskIcon>().Init(target, height, stringPath);
        return bubble;
    }

    /// <summary>
    /// Waits four seconds, then fades the chat log out from the tween's start.
    /// </summary>
    IEnumerator HideChat()
    {
        yield return new WaitForSeconds(4.0f);
        TweenAlpha tween = chatLogLabel.GetComponent<TweenAlpha>();
        tween.ResetToBeginning();
        tween.PlayForward();
    }

    public void ShowPinkFade()
    {
        var alphaTween = this.fadePinkTexture.GetComponent<TweenAlpha>();
        alphaTween.ResetToBeginning();
        alphaTween.PlayForward();
    }

    public void SetupTargetNpc(string title, string info)
    {
        // Picks the portrait by level index; for example, level 3 loads Portraits/portrait-3. The
        // as cast yields null if the resource is missing or is not a texture.
        this.portraitTexture.mainTexture = Resources.Load(string.Format("Portraits/portrait-{0}", GameController.LevelIndex)) as Texture;
        this.targetNameLabel.text = title;
        this.targetInfoLabel.text = info;
    }

    public void TargetDead()
    {
        this.portraitCross.gameObject.SetActive(true);
    }

    public void ShowAddCoins(int added)
    {
        // Replays every alpha tween on the coins label's parent, then moves the plus label. For
        // example, added 5 shows +5, while the main label shows the full Account.Coins total.
        var tw = this.coinsLabel.parent.GetComponents<TweenAlpha>();
        foreach (var t in tw)
        {
            t.ResetToBeginning();
            t.PlayForward();
        }

        var tween = this.coinsPlusLabel.GetComponent<TweenPosition>();
        tween.ResetToBeginning();
        tween.PlayForward();
        this.coinsPlusLabel.text = "+" + added;
        this.coinsLabel.text = Account.Coins.ToString();
    }
}
