/*
 * Precomputes Animator hash ids for state and parameter names once and exposes them through a
 * static accessor, so other scripts can pass ints to Animator calls instead of hashing strings on
 * each use. Awake stores the instance and fills every field; before that runs, fields read as
 * zero. If several copies exist, Instance returns the one that woke last.
 */
using UnityEngine;

public class HashIDs : MonoBehaviour {
    /// <summary>
    /// Static field shared by all HashIDs objects; only Awake writes it.
    /// </summary>
    private static HashIDs instance;
    /// <summary>
    /// State hashes come first; the strings keep spaces and suffixes exactly as the controller
    /// names its states, since any difference yields an unrelated id.
    /// </summary>
    public int startWalkingState;
    public int walkState;
    public int walkStatePC;
    public int idle;
    public int idle2;
    public int idle3;
    public int runStopR;
    public int runStopL;
    public int walkStopR;
    public int walkStopL;
    /// <summary>
    /// The hash alone does not record whether a name is a state, a bool, a float or a trigger, so
    /// each field must go to the Animator call that matches its kind in the controller.
    /// </summary>
    public int isPC;
    public int speedFloat;
    public int rotateFloat;
    public int angularSpeedFloat;
    public int attack;
    public int MoveDirection;
    public int Pick;
    public int HasWeapon;
    public int Terrified;
    public int NervousLook;
    public int StartCarry;
    public int Talk;
    public int TextPhone;
    public int Sit;
    public int SitDesk;
    public int SitDrink;
    public int SitComputer;
    public int SitRead;
    public int SitWrite;
    public int Smoke;
    public int Embarrassed;
    public int FloorAngle;
    public int StopLeftRun;
    public int StopLeftWalk;
    public int StopRightRun;
    public int StopRightWalk;
    public int Turn180R;
    public int Turn180L;
    public int HitWall;
    public int Idle;
    public int Kiss;
    public int IsCatIdle;
    public int IsTigerIdle;
    public int BaseballPitch;
    public int BaseballHit;
    public int PushOffRoof;
    public int StopCarry;
    public int IsCarryBody;
    public int NurseSit1;

    public int shoked2;
    public int Assassination;

    public int DeadByShovel;
    public int ShovelAttack;
    public int ShovelDig;

    public int DeadByBat;
    public int BatAttack;

    public int DeadByKnife;
    public int KnifeAttack;

    public int KatanaAttack;
    public int HummerAttack;
    public int ScrewdriverAttack;
    public int CrowbarAttack;
    public int AxeAttack;
    public int EmptyAttack;


    public int TalkIndex;
    public int ShockIndex;

    public int OnStrange;
    public int OnCorpse;
    public int OnMurder;
    public int OnEscaping;
    public int OnDied;


    public int NormalState;

    void Awake()
    {
        // Assigned first; another script reading hashes in its own Awake may still see zeros,
        // since Unity does not order Awake across objects unless script execution order is set.
        instance = this;

        // Name-only hashes like these equal AnimatorStateInfo.shortNameHash for the same state;
        // fullPathHash includes the layer prefix and would differ.
        startWalkingState = Animator.StringToHash("Start Walking Blend Tree");
        walkStatePC = Animator.StringToHash("Walking Blend Tree PC");
        walkState = Animator.StringToHash("Walking Blend Tree");
        idle = Animator.StringToHash("Idle");
        idle2 = Animator.StringToHash("Idle Cat");
        idle3 = Animator.StringToHash("Idle Tiger");
        runStopR = Animator.StringToHash("RunFwdStop_RU");
        runStopL = Animator.StringToHash("RunFwdStop_LU");
        walkStopR = Animator.StringToHash("WalkFwdStop_RU");
        walkStopL = Animator.StringToHash("WalkFwdStop_LU");
        isPC = Animator.StringToHash("isPC");
        speedFloat = Animator.StringToHash("Speed");
        rotateFloat = Animator.StringToHash("Rotate");
        angularSpeedFloat= Animator.StringToHash("AngularSpeedFloat");
        attack = Animator.StringToHash("Attack");
        MoveDirection = Animator.StringToHash("MoveDirection");
        Pick = Animator.StringToHash("Pick");
        HasWeapon = Animator.StringToHash("HasWeapon");
        Terrified = Animator.StringToHash("Terrified");
        NervousLook = Animator.StringToHash("NervousLook");
        StartCarry = Animator.StringToHash("StartCarry");
        Talk = Animator.StringToHash("Talk");
        TextPhone = Animator.StringToHash("TextPhone");
        Sit = Animator.StringToHash("Sit");
        SitDesk = Animator.StringToHash("SitDesk");
        SitDrink= Animator.StringToHash("SitDrink");
        SitComputer= Animator.StringToHash("SitComputer");
        SitRead  = Animator.StringToHash("SitRead");
        SitWrite = Animator.StringToHash("SitWrite");
        Smoke= Animator.StringToHash("Smoke");
        Embarrassed= Animator.StringToHash("Embarrassed");
        FloorAngle = Animator.StringToHash("FloorAngle");

        StopLeftRun = Animator.StringToHash("StopLeftRun");
        StopLeftWalk = Animator.StringToHash("StopLeftWalk");
        StopRightRun = Animator.StringToHash("StopRightRun");
        StopRightWalk= Animator.StringToHash("StopRightWalk");
        // Assignment order differs from declaration order in places, which does no harm because
        // each line writes only its own field.
        Turn180L= Animator.StringToHash("Turn180L");
        Turn180R = Animator.StringToHash("Turn180R");
        HitWall = Animator.StringToHash("HitWall");
        // Hashes the same string as idle, so both fields hold equal values.
        Idle = Animator.StringToHash("Idle");
        Kiss= Animator.StringToHash("Kiss");
        IsCatIdle= Animator.StringToHash("IsCatIdle");
        IsTigerIdle = Animator.StringToHash("IsTigerIdle");
        BaseballPitch = Animator.StringToHash("BaseballPitch");
        BaseballHit = Animator.StringToHash("BaseballHit");
        PushOffRoof = Animator.StringToHash("PushOffRoof");
        StopCarry = Animator.StringToHash("StopCarry");
        IsCarryBody = Animator.StringToHash("IsCarryBody");
        NurseSit1 = Animator.StringToHash("NurseSit1");


        // Each string must match the controller name character for character; a different spelling
        // yields an id that matches nothing there.
        shoked2= Animator.StringToHash("shoked2");
        Assassination = Animator.StringToHash("Assassination");

        DeadByShovel= Animator.StringToHash("DeadByShovel");
        ShovelAttack= Animator.StringToHash("ShovelAttack");
        ShovelDig= Animator.StringToHash("ShovelDig");

        DeadByBat= Animator.StringToHash("DeadByBat");
        BatAttack= Animator.StringToHash("BatAttack");

        DeadByKnife = Animator.StringToHash("DeadByKnife");
        KnifeAttack= Animator.StringToHash("KnifeAttack");

        KatanaAttack= Animator.StringToHash("KatanaAttack");
        HummerAttack = Animator.StringToHash("HummerAttack");
        CrowbarAttack= Animator.StringToHash("CrowbarAttack");
        ScrewdriverAttack = Animator.StringToHash("ScrewdriverAttack");
        AxeAttack= Animator.StringToHash("AxeAttack");
        EmptyAttack = Animator.StringToHash("EmptyAttack");

        TalkIndex = Animator.StringToHash("TalkIndex");
        ShockIndex = Animator.StringToHash("ShockIndex");

        OnStrange = Animator.StringToHash("OnStrange");
        OnCorpse = Animator.StringToHash("OnCorpse");
        OnMurder = Animator.StringToHash("OnMurder");
        OnEscaping = Animator.StringToHash("OnEscaping");
        OnDied = Animator.StringToHash("OnDied");

        // The space in this name is part of the hashed string and must stay.
        NormalState = Animator.StringToHash("Normal State");
    }

    /// <summary>
    /// Returns the stored reference without creating one, so callers get null if no HashIDs has
    /// woken yet.
    /// </summary>
    public static HashIDs Instance()
    {
        return instance;
    }
}
