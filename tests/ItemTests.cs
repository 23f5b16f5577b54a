/*
 * Scene tests for the item and gimmick behaviours. Each test builds a small scene from objects
 * made with Make and the local Box helper, and fills serialized fields through Add with name/value
 * pairs. It then activates the objects and advances frames with Step, asserting on positions,
 * flags, camera priorities, time scale and recorded sound playbacks. The class fields hold what a
 * scene builder creates so tests can reach those objects afterwards, so a builder must run before
 * any field is read. Sound checks count CriAtomExPlayer.Playbacks entries by sheet and cue id, so
 * they compare totals rather than single events.
 */
using System.Linq;
using Cinemachine;
using CriWare;
using DorvaDex.Sound;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;
using static UnityEngine.EngineHost;

public class ItemTests : SceneTest
{
    /// <summary>
    /// Set by the scene builders (BreakScene, Thrower, CutsceneScene, PotScene, RoomScene and
    /// others) and read by the tests afterwards; they stay null until a builder assigns them.
    /// </summary>
    GameObject player, crate, enemy, partner;
    NavMeshAgent agent;
    CinemachineVirtualCamera vcam, cam2;

    /// <summary>
    /// Gives the object a BoxCollider sized by box when given, else a cube of side size; body adds
    /// a kinematic Rigidbody. Unity raises trigger events only when one of the two colliders has a
    /// Rigidbody, and the objects that are moved onto triggers here are made with body: true.
    /// </summary>
    static GameObject Box(string name, Vector3 pos, string tag = null, bool trigger = false, float size = 1, bool body = false, Vector3? box = null)
    {
        GameObject go = Make(name, pos, tag);
        Add<BoxCollider>(go, ("isTrigger", trigger), ("size", box ?? Vector3.one * size));
        if (body) Add<Rigidbody>(go, ("isKinematic", true));
        return go;
    }
    /// <summary>
    /// The plain sound manager plus ItemSoundManager; scenes whose items play ItemCue sounds
    /// activate this one.
    /// </summary>
    static GameObject Sounds() { GameObject s = MakeSoundManager(); s.AddComponent<ItemSoundManager>(); return s; }
    /// <summary>
    /// Counts recorded playbacks matching both sheet and cue id, such as Cues("ItemCue", 1) for the
    /// plate cue; earlier matching playbacks are included in the total.
    /// </summary>
    static int Cues(string sheet, int id) => CriAtomExPlayer.Playbacks.Count(p => p.Sheet == sheet && p.CueId == id);
    /// <summary>
    /// Counts transforms by name. Tests expect 0 Partner objects before any break, so the template
    /// handed to BreakObj, which is never activated, is not counted.
    /// </summary>
    static int Count(string name) => Object.FindObjectsOfType<Transform>().Count(t => t.name == name);
    static void Near(Vector3 e, Vector3 a, float tol = 1e-3f) => Assert.True(Vector3.Distance(e, a) < tol, e + " vs " + a);
    /// <summary>
    /// Holds key for the given frames, releases it, then steps once more so the release is seen
    /// before the caller asserts.
    /// </summary>
    static void Press(KeyCode key, int frames = 1) { Hold(key); Step(frames); Release(key); Step(); }
    /// <summary>
    /// Steps one frame at a time until done holds or max frames pass, then asserts done, so a
    /// timeout fails instead of returning quietly.
    /// </summary>
    static void Until(System.Func<bool> done, int max = 600) { for (int i = 0; i < max && !done(); i++) Step(); Assert.True(done()); }
    /// <summary>
    /// Teleports the object and steps three frames so trigger enter and exit callbacks run before
    /// the caller asserts.
    /// </summary>
    static void Move(GameObject go, float x, float y, float z) { go.transform.position = V(x, y, z); Step(3); }
    static Vector3 V(float x, float y, float z) => new Vector3(x, y, z);
    static Vector3 Pos(Component c) => c.transform.position;
    static Vector3 Pos(GameObject g) => g.transform.position;
    static GameObject Cam(Vector3 pos) { GameObject c = Make("Cam", pos, "MainCamera"); c.AddComponent<Camera>(); return c; }
    static CinemachineVirtualCamera Vcam(string name) => Add<CinemachineVirtualCamera>(Make(name));

    (GameObject, TextMeshProUGUI) BreakScene()
    {
        // The player starts at x = 5, well outside the rock's 2-unit trigger (x from -1 to 1), so
        // no prompt shows until a test moves it. The Partner box is only the template passed as
        // OriginPertner.
        var label = Add<TextMeshProUGUI>(Make("F"));
        player = Box("Player", V(5, 0, 0), "Player", body: true);
        GameObject rock = Box("Rock", default, trigger: true, size: 2);
        rock.AddComponent<MeshRenderer>();
        Add<BreakObj>(rock, ("OriginPertner", Box("Partner", default)), ("Player", player), ("FUI", label));
        Activate(Cam(V(0, 0, -10)), player, rock);
        Step();
        return (rock, label);
    }

    /// <summary>
    /// Moving to x = 1 overlaps the trigger and shows the prompt at screen point (1000, 570). With
    /// the rock at (2, 1, 0), the prompt tracks the rock's screen point plus (40, 30). F hides it
    /// and spawns a trigger copy at (3.5, 2.7, 0), the rock plus (1.5, 1.7, 0). The rock is gone
    /// between about 110 and 120 frames after the press, and the copy between 120 and 150.
    /// </summary>
    [Fact]
    public void BreakObj_PromptFollows_FSpawnsPartner_BothGo()
    {
        var (rock, label) = BreakScene();
        Move(player, 1, 0, 0);
        Assert.True(label.gameObject.activeSelf);
        Near(V(1000, 570, 0), Pos(label));
        rock.transform.position = V(2, 1, 0);
        Move(player, 2, 1, 0);
        Near((Vector2)Camera.main.WorldToScreenPoint(Pos(rock)) + new Vector2(40, 30), Pos(label));
        Press(KeyCode.F);
        Assert.False(label.gameObject.activeSelf);
        GameObject copy = GameObject.Find("Partner");
        Near(V(3.5f, 2.7f, 0), Pos(copy));
        Assert.True(copy.GetComponent<BoxCollider>().isTrigger);
        Step(110);
        Assert.True(rock && copy);
        Step(10);
        Assert.True(!rock && copy);
        Step(30);
        Assert.False(copy);
    }

    /// <summary>
    /// F before any contact does nothing, and walking in and back out leaves the prompt hidden and
    /// F still inert. Inside, two presses give a single Partner copy, so the rock breaks at most
    /// once.
    /// </summary>
    [Fact]
    public void BreakObj_NeedsContact_BreaksOnce()
    {
        var (_, label) = BreakScene();
        Press(KeyCode.F);
        Move(player, 1, 0, 0);
        Move(player, 5, 0, 0);
        Assert.False(label.gameObject.activeSelf);
        Press(KeyCode.F);
        Assert.Equal(0, Count("Partner"));
        Move(player, 1, 0, 0);
        Press(KeyCode.F);
        Press(KeyCode.F);
        Assert.Equal(1, Count("Partner"));
    }

    /// <summary>
    /// The player stands at y = 1 with a 1×2×1 box, so its base rests on the floor's top face at y
    /// = 0. The coin template carries a 3-unit trigger sphere, SasoiCoin, ItemSoundManager and
    /// ItemLanding with LandingTime 0.5, and is not itself activated. coins sets how many throws
    /// are allowed; field names one extra serialized field, Itemcooltime = 1 by default.
    /// </summary>
    T Thrower<T>(Vector3 hand, int coins, string field = "Itemcooltime", object value = null) where T : MonoBehaviour
    {
        GameObject coin = Box("Coin", default, size: 0.2f);
        coin.AddComponent<Rigidbody>();
        Add<SphereCollider>(coin, ("isTrigger", true), ("radius", 3f));
        coin.AddComponent<SasoiCoin>();
        coin.AddComponent<ItemSoundManager>();
        Add<ItemLanding>(coin, ("LandingTime", 0.5f));
        player = Box("Player", Vector3.up, "Player", body: true, box: V(1, 2, 1));
        T item = Add<T>(player, ("Coin", coins), ("CoinObj", coin), ("PlayerThrowPosition", Make("Hand", hand).transform),
            ("Player", player.transform), ("powerMeterslider", Add<Slider>(Make("Meter"))), (field, value ?? 1f));
        Activate(Sounds(), Box("Floor", V(0, -0.5f, 0), box: V(40, 1, 40)), player);
        Step();
        return item;
    }

    /// <summary>
    /// Holds a shift key for 60 frames by default: the hold charges and the release throws.
    /// </summary>
    static void Throw(KeyCode key = KeyCode.LeftShift, int frames = 60) => Press(key, frames);

    /// <summary>
    /// After a 60-frame charge with 3 coins, the meter reads 1/3. The coin spawns at the hand (0,
    /// 1, 1) with velocity (0, 0.27, 3) and is past z = 1.25 six frames later.
    /// </summary>
    [Fact]
    public void SasoiItem_ShiftCharges_ReleaseThrows()
    {
        var meter = Get<Slider>(Thrower<SasoiItem>(V(0, 1, 1), 3), "powerMeterslider");
        Throw();
        Assert.Equal(1f / 3f, meter.value, 4);
        Rigidbody coin = GameObject.Find("Coin").GetComponent<Rigidbody>();
        Near(V(0, 1, 1), coin.position);
        Near(V(0, 0.27f, 3), coin.velocity, 0.01f);
        Step(6);
        Assert.True(coin.position.z > 1.25f);
    }

    /// <summary>
    /// With 2 coins and Itemcooltime 1, the second throw, released 30 frames after the first, is
    /// refused and only one coin exists. After 30 more frames a throw succeeds. The final throw
    /// finds no coins left, so the count stays at 2.
    /// </summary>
    [Fact]
    public void SasoiItem_Cooldown_LastCoin()
    {
        Thrower<SasoiItem>(V(0, 1, 1), 2);
        Throw();
        Throw(frames: 30);
        Assert.Equal(1, Count("Coin"));
        Step(30);
        Throw();
        Step(120);
        Throw();
        Assert.Equal(2, Count("Coin"));
    }

    /// <summary>
    /// soundChange = 7 selects the PlayerCue id played on each throw. Right and left shift both
    /// throw, and the third throw, with no coins left, spawns nothing and plays no cue, so both
    /// totals are 2.
    /// </summary>
    [Fact]
    public void ThrowController_EitherShift_Cue_CoinsRunOut()
    {
        Thrower<ThrowEnemyAttractItemController>(V(0, 1, 1), 2, "soundChange", 7);
        Throw(KeyCode.RightShift);
        Step(60);
        Throw(KeyCode.LeftShift);
        Step(60);
        Throw(KeyCode.RightShift);
        Assert.Equal(2, Count("Coin"));
        Assert.Equal(2, Cues("PlayerCue", 7));
    }

    // The stand-in has no solver: once the coin has landed the test stops it on the floor.
    Vector3 LandCoin()
    {
        // Takes the landing-cue count first so that only a landing after this call ends the wait;
        // ItemCue 0 is the landing cue.
        int cues = Cues("ItemCue", 0);
        Until(() => Cues("ItemCue", 0) > cues);
        Rigidbody coin = Object.FindObjectsOfType<Rigidbody>().First(b => b.name == "Coin");
        coin.isKinematic = true;
        return coin.position;
    }

    /// <summary>
    /// An enemy at (2, 0, 3) whose agent stops 1 unit short of its destination.
    /// </summary>
    void Enemy() { agent = Add<NavMeshAgent>(Box("Enemy", V(2, 0, 3)), ("stoppingDistance", 1f)); Activate(agent.gameObject); }

    /// <summary>
    /// The coin lands on the floor beyond z = 2. Within three frames the enemy's destination is the
    /// landing spot, and 20 frames later it stands within 2 units of it.
    /// </summary>
    [Fact]
    public void SasoiCoin_LandingPlaysCue_LuresEnemyInTrigger()
    {
        Thrower<SasoiItem>(V(0, 1, 1), 3);
        Enemy();
        Throw();
        Vector3 spot = LandCoin();
        Assert.True(spot.y < 0.1f && spot.z > 2f);
        Step(3);
        Near(spot, agent.destination);
        Step(20);
        Assert.True(Vector3.Distance(Pos(agent), spot) < 2f);
    }

    /// <summary>
    /// The hand at (0, 1.5, 0.3) lies inside the player's box (z -0.5 to 0.5, y 0 to 2), and no
    /// landing cue plays in the first two frames, so touching the player is not a landing. Thirty
    /// frames after landing, the lure still overrides a new destination; sixty frames after, it no
    /// longer does. The landing cue has played exactly once.
    /// </summary>
    [Fact]
    public void SasoiCoin_IgnoresPlayer_LuresOnlyForOneSecond()
    {
        Thrower<SasoiItem>(V(0, 1.5f, 0.3f), 3);
        Enemy();
        Vector3 away = V(9, 0, 9);
        Throw();
        Step(2);
        Assert.Equal(0, Cues("ItemCue", 0));
        Vector3 spot = LandCoin();
        Assert.True(spot.y < 0.1f);
        Step(30);
        agent.SetDestination(away);
        Step(3);
        Near(spot, agent.destination);
        Step(30);
        agent.SetDestination(away);
        Step(3);
        Near(away, agent.destination);
        Assert.Equal(1, Cues("ItemCue", 0));
    }

    /// <summary>
    /// landingbool turns true on landing, with SasoiCoinLandingPosition equal to the coin's
    /// position on the floor. It is still true 27 frames later and false by 31, with LandingTime
    /// set to 0.5 in Thrower.
    /// </summary>
    [Fact]
    public void ItemLanding_SetsFlagForLandingTime_RecordsSpot()
    {
        Thrower<SasoiItem>(V(0, 1, 1), 3);
        Throw();
        var landing = Object.FindObjectOfType<ItemLanding>();
        Until(() => landing.landingbool);
        Near(Pos(landing), landing.SasoiCoinLandingPosition);
        Assert.True(landing.SasoiCoinLandingPosition.y < 0.1f);
        Step(27);
        Assert.True(landing.landingbool);
        Step(4);
        Assert.False(landing.landingbool);
    }

    /// <summary>
    /// At z = 2.5 the player's box reaches z = 3.0 and overlaps the item's trigger, which starts at
    /// 2.5. The bag then holds exactly item id 7 and the item object is destroyed.
    /// </summary>
    [Fact]
    public void ItemCollectable_PlayerCollectsIt()
    {
        var bag = Add<itemget_open>(Make("Bag"));
        GameObject item = Box("Item", V(0, 0, 3), trigger: true);
        Add<ItemCollectable>(item, ("itemID", 7));
        player = Box("Player", default, "Player", body: true);
        Activate(bag.gameObject, item, player);
        Move(player, 0, 0, 2.5f);
        Assert.Equal(new[] { 7 }, bag.collectedItems);
        Assert.False(item);
    }

    /// <summary>
    /// The crate has both a box and a sphere collider, so two colliders enter the plate, yet
    /// ItemCue 1 plays only once. The door, as spawnTarget, moves to (3, 3, 3), and moving the
    /// crate away clears targetOnPlate.
    /// </summary>
    [Fact]
    public void ItemSwith_TargetOnPlate_CuesOnce_MovesSpawnTarget()
    {
        GameObject plate = Box("Plate", default, trigger: true, size: 2), door = Make("Door", V(0, 0, -20));
        crate = Box("Crate", V(0, 0, 5), body: true);
        crate.AddComponent<SphereCollider>(); // its second collider enters too
        var sw = Add<item_Swith>(plate, ("targetObj", crate), ("spawnTarget", door.transform));
        Activate(Sounds(), plate, crate, door);
        Step(2);
        Move(crate, 0, 0.5f, 0);
        Step(3);
        Assert.True(sw.targetOnPlate);
        Assert.Equal(1, Cues("ItemCue", 1));
        Near(V(3, 3, 3), Pos(door));
        Move(crate, 0, 0, 5);
        Assert.False(sw.targetOnPlate);
    }

    /// <summary>
    /// The crate, tagged Keyitem, starts at z = 0.9, already overlapping the player's unit box, and
    /// the plate lies 4 units ahead. The enemy gets a far destination, so a paused or resumed agent
    /// shows up as a frozen or changing position.
    /// </summary>
    void CutsceneScene()
    {
        player = Box("Player", default, "Player", body: true);
        player.AddComponent<PlayerMoveController>();
        crate = Box("Crate", V(0, 0, 0.9f), "Keyitem", body: true);
        enemy = Make("Enemy", V(10, 0, 0));
        agent = enemy.AddComponent<NavMeshAgent>();
        enemy.AddComponent<EnemyMove>();
        vcam = Vcam("CutCam");
        GameObject plate = Box("Plate", V(0, 0, 4), trigger: true, size: 2);
        Add<ItemSwitch_CutsceneTrigger>(plate, ("targetObj", crate), ("cutsceneCamera", vcam), ("cameraAnimator", vcam.gameObject.AddComponent<Animator>()),
            ("animationDuration", 1f), ("enemiesToPause", new[] { enemy }), ("player", player));
        Activate(Sounds(), Cam(default), player, crate, enemy, vcam.gameObject, plate);
        agent.SetDestination(V(10, 0, 50));
        Step(2);
    }

    /// <summary>
    /// Z grabs the touched crate, making it the player's child, and W pushes it onto the plate,
    /// dropping time scale to 0. During the pause the cut camera has priority 30, the animator has
    /// received PlayAnimTrigger, and agent, EnemyMove and PlayerMoveController are disabled. With
    /// scaled time stopped, animationDuration 1 can only run out in unscaled time. After 55 frames
    /// it is still paused and the enemy unmoved; after 61, everything is restored, oshidasi is
    /// false, the crate is released and the enemy moves on.
    /// </summary>
    [Fact]
    public void Cutscene_FreezesForRealSeconds_RestoresAndDrops()
    {
        CutsceneScene();
        var pmc = player.GetComponent<PlayerMoveController>();
        var move = enemy.GetComponent<EnemyMove>();
        Hold(KeyCode.Z);
        Step(2, 0.02f);
        Assert.Equal(player.transform, crate.transform.parent);
        Hold(KeyCode.W);
        Until(() => Time.timeScale == 0f, 100);
        ReleaseAll();
        Assert.Equal(1, Cues("ItemCue", 1));
        Assert.Equal(30, vcam.Priority);
        Assert.Equal(new[] { "PlayAnimTrigger" }, vcam.GetComponent<Animator>().triggers);
        Assert.False(agent.enabled || move.enabled || pmc.enabled);
        Vector3 at = Pos(enemy);
        Step(55);
        Assert.Equal(0f, Time.timeScale);
        Near(at, Pos(enemy));
        Step(6);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(1, vcam.Priority);
        Assert.True(agent.enabled && move.enabled && pmc.enabled && !pmc.oshidasi);
        Assert.Null(crate.transform.parent);
        Step(3);
        Assert.True(Pos(enemy).z > at.z);
    }

    /// <summary>
    /// Teleporting the crate onto the plate starts the sequence, which has ended 70 frames later.
    /// Leaving and re-entering starts nothing: time scale 1, priority 1, one cue.
    /// </summary>
    [Fact]
    public void Cutscene_RunsOnce()
    {
        CutsceneScene();
        Move(crate, 0, 0, 4);
        Step(70);
        Move(crate, 0, 0, 9);
        Move(crate, 0, 0, 4);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(1, vcam.Priority);
        Assert.Equal(1, Cues("ItemCue", 1));
    }

    /// <summary>
    /// The pot is a 4-unit trigger at (10, 0, 0), with tama parked at (0, -10, 0) and an inactive
    /// tubonoise emitter. The enemy at z = 30 patrols between waypoints A and B while its
    /// EnemySoundManager listens to the player. This scene uses MakeSoundManager without
    /// ItemSoundManager.
    /// </summary>
    M_tubobreak PotScene()
    {
        player = Box("Player", default, "Player", body: true);
        GameObject pot = Box("Pot", V(10, 0, 0), trigger: true, size: 4), noise = Make("tubonoise", V(10, 0, 0));
        pot.AddComponent<MeshRenderer>();
        noise.AddComponent<SoundEmitter>();
        vcam = Vcam("PotCam");
        var tubo = Add<M_tubobreak>(pot, ("tama", Make("tama", V(0, -10, 0))), ("tubonoise", noise), ("targetCameraObject", vcam.gameObject),
            ("cameraAnimator", vcam.gameObject.AddComponent<Animator>()), ("animationDuration", 1f));
        enemy = Make("Enemy", V(10, 0, 30));
        agent = enemy.AddComponent<NavMeshAgent>();
        Add<EnemySoundManager>(enemy, ("enemy", enemy), ("listener", player));
        Add<TracingEnemyAI_M_copy>(enemy, ("waypoints", new[] { Make("A", V(16, 0, 30)).transform, Make("B", V(4, 0, 30)).transform }),
            ("player", player.transform), ("enemy", enemy));
        Activate(MakeSoundManager(), player, pot, vcam.gameObject, tubo.tama, enemy);
        Step(2);
        return tubo;
    }

    /// <summary>
    /// At x = 9 the player is inside the pot trigger (x 8 to 12). One frame after the gamepad north
    /// button, tama sits at the pot's old position and the pot is moved to (9999, 9999, 9999) with
    /// renderer and collider off. Time is frozen and the pot camera has priority 30. Between 55 and
    /// 61 frames later, the noise object turns active, time and priority are restored, and EnemyCue
    /// 20 has played once. Two frames after that the enemy heads for (10, 0, 0), and no errors are
    /// logged.
    /// </summary>
    [Fact]
    public void Tubobreak_Triangle_CameraThenNoiseCallsEnemy()
    {
        var tubo = PotScene();
        Move(player, 9, 0, 0);
        EngineHost.Set(Gamepad.current.buttonNorth, true);
        Step();
        Near(V(10, 0, 0), Pos(tubo.tama));
        Near(V(9999, 9999, 9999), Pos(tubo));
        Assert.False(tubo.GetComponent<MeshRenderer>().enabled || tubo.GetComponent<BoxCollider>().enabled);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(30, vcam.Priority);
        Assert.Equal(new[] { "PlayAnimTrigger" }, tubo.cameraAnimator.triggers);
        Step(55);
        Assert.False(tubo.tubonoise.activeSelf);
        Step(6);
        Assert.True(tubo.tubonoise.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(1, vcam.Priority);
        Assert.Equal(1, Cues("EnemyCue", 20));
        Step(2);
        Near(V(10, 0, 0), agent.destination);
        Assert.Empty(Errors);
    }

    /// <summary>
    /// With cameraAnimator null the break still runs. C at the origin, outside the trigger, does
    /// nothing, while inside it freezes time. After the break, neither C nor the north button
    /// breaks the pot again: tama stays where the test put it and EnemyCue 20 stays at one.
    /// </summary>
    [Fact]
    public void Tubobreak_NeedsPlayerInside_BreaksOnce()
    {
        var tubo = PotScene();
        tubo.cameraAnimator = null;
        Press(KeyCode.C);
        Assert.Equal(1f, Time.timeScale);
        Near(V(0, -10, 0), Pos(tubo.tama));
        Move(player, 9, 0, 0);
        Press(KeyCode.C);
        Assert.Equal(0f, Time.timeScale);
        Step(70);
        tubo.tama.transform.position = default;
        Press(KeyCode.C);
        EngineHost.Set(Gamepad.current.buttonNorth, true);
        Step(2);
        Assert.Equal(1f, Time.timeScale);
        Near(default, Pos(tubo.tama));
        Assert.Equal(1, Cues("EnemyCue", 20));
    }

    /// <summary>
    /// The crate at z = 1.2 spans 0.7 to 1.7 and overlaps the wall's near face at 1.5. The wall
    /// stays still for 10 frames, until the player is moved onto the crate. It then slides toward x
    /// = 3 at movespeed 1, reaching about x = 1.5 after 88 frames and x = 3 later. Its z stays 2
    /// although TargetPosition has z = 0.
    /// </summary>
    [Fact]
    public void MoveWall_PlayerSlidesItToTarget()
    {
        GameObject wall = Box("Wall", V(0, 0, 2));
        Add<MoveWallGimmick>(wall, ("TargetPosition", V(3, 0, 0)), ("movespeed", 1f));
        player = Box("Player", V(0, 0, -5), "Player", body: true);
        Activate(wall, Box("Crate", V(0, 0, 1.2f), body: true), player);
        Step(10);
        Near(V(0, 0, 2), Pos(wall));
        Move(player, 0, 0, 1.2f);
        Step(88);
        Near(V(1.5f, 0, 2), Pos(wall), 0.05f);
        Step(120);
        Near(V(3, 0, 2), Pos(wall));
    }

    /// <summary>
    /// Builds a MovableObject whose interactPoints hold one new transform per given position, in
    /// argument order; with no positions the array is empty.
    /// </summary>
    static MovableObject Movable(params Vector3[] points)
    {
        var mo = Add<MovableObject>(Make("Box"));
        mo.interactPoints = points.Select(p => new InteractPoint { interactPoint = Make("P", p).transform }).ToArray();
        return mo;
    }

    /// <summary>
    /// From (-5, 0, 1) the distances are about 6.08 to (1, 0, 0), 4.12 to (-1, 0, 0) and 5 to (0,
    /// 0, 1), so index 1 is nearest.
    /// </summary>
    [Fact]
    public void MovableObject_NearestPoint()
    {
        var mo = Movable(V(1, 0, 0), V(-1, 0, 0), V(0, 0, 1));
        Assert.Same(mo.interactPoints[1].interactPoint, mo.GetInteractPoint(Make("Player", V(-5, 0, 1)).transform).interactPoint);
    }

    /// <summary>
    /// An empty list gives an InteractPoint whose interactPoint is null. From the origin both
    /// points are 2 away, and the first one wins the tie.
    /// </summary>
    [Fact]
    public void MovableObject_EmptyListGivesNone_TieKeepsFirst()
    {
        Transform at = Make("Player").transform;
        Assert.Null(Movable().GetInteractPoint(at).interactPoint);
        var mo = Movable(V(0, 0, 2), V(2, 0, 0));
        Assert.Same(mo.interactPoints[0].interactPoint, mo.GetInteractPoint(at).interactPoint);
    }

    /// <summary>
    /// The button trigger spans z 4.5 to 7.5 and y 1 to 2, so a player box at z = 4.5 reaches it,
    /// and the partner then stands at (1, 0, 5.5). E sends the partner to press the button: the
    /// door hides and the partner is parented to the button at its position. With hangDuration 2 it
    /// returns 115 to 125 frames later, restoring the door and clearing isPressed. It lands at
    /// (0.2, 2.5, 4.5), the player plus (0.2, 1.5, 0). From there, neither E nor Q hides the door
    /// or moves the partner.
    /// </summary>
    [Fact]
    public void Partner_RidesShoulder_EPressesButton_QCallsBack()
    {
        player = Box("Player", Vector3.up, "Player", body: true, box: V(1, 2, 1));
        partner = Box("Partner", default, size: 0.5f);
        partner.AddComponent<Rigidbody>();
        partner.AddComponent<NavMeshAgent>();
        var pc = Add<PartnerController_copy>(partner, ("player", player.transform), ("hangDuration", 2f));
        GameObject door = Make("Door"), button = Box("Button", V(0, 1.5f, 6), trigger: true, box: V(2, 1, 3));
        var gimmick = Add<ButtonGimmick>(button, ("partner", pc), ("target", door));
        Activate(player, partner, door, button);
        Step(2);
        Move(player, 0, 1, 4.5f);
        Near(V(1, 0, 5.5f), Pos(partner));
        Press(KeyCode.E);
        Until(() => gimmick.isPressed, 120);
        Assert.False(door.activeSelf);
        Assert.Equal(button.transform, partner.transform.parent);
        Near(Pos(button), Pos(partner));
        Step(115);
        Assert.False(pc.IsOnShoulder);
        Step(10);
        Assert.True(pc.IsOnShoulder && door.activeSelf && !gimmick.isPressed);
        Vector3 shoulder = V(0.2f, 2.5f, 4.5f);
        Near(shoulder, Pos(partner));
        Press(KeyCode.E);
        Press(KeyCode.Q);
        Step(60);
        Assert.True(door.activeSelf);
        Near(shoulder, Pos(partner));
    }

    /// <summary>
    /// The partner walks toward the player at z = 6 and stops 1.9 to 2 units away. Moving the
    /// player 2.3 units off leaves it still; moving the player 3 units off restarts it, and 60
    /// frames later the agent is stopped again.
    /// </summary>
    [Fact]
    public void PartnerMove_FollowsStopsWithin2_RestartsBeyond2_5()
    {
        player = Make("Player", V(0, 0, 6));
        partner = Make("Partner");
        agent = partner.AddComponent<NavMeshAgent>();
        Add<PartnerMove>(partner, ("PlayerTransfrom", player.transform));
        Activate(player, partner);
        Step(120);
        Vector3 at = Pos(partner);
        float d = Vector3.Distance(at, Pos(player));
        Assert.InRange(d, 1.9f, 2f);
        Move(player, 0, 0, at.z + 2.3f);
        Step(30);
        Near(at, Pos(partner));
        Move(player, 0, 0, at.z + 3f);
        Assert.True(Pos(partner).z > at.z + 0.1f);
        Step(60);
        Assert.True(agent.isStopped);
    }

    /// <summary>
    /// The player's Rigidbody is dynamic but without gravity. The room trigger is a 4-unit box
    /// centred at z = 10, the partner waits at (0, 0, -5) and the switch target sits 3.5 units to
    /// its side.
    /// </summary>
    void RoomScene()
    {
        player = Box("Player", default, "Player");
        Add<Rigidbody>(player, ("useGravity", false));
        player.AddComponent<PlayerMove>();
        enemy = Make("Enemy", V(20, 0, 0));
        agent = enemy.AddComponent<NavMeshAgent>();
        enemy.AddComponent<EnemyMove>();
        Add<Rigidbody>(enemy, ("useGravity", false));
        partner = Make("Partner", V(0, 0, -5));
        partner.AddComponent<NavMeshAgent>();
        vcam = Vcam("Cam1");
        cam2 = Vcam("Cam2");
        GameObject room = Box("Room", V(0, 0, 10), trigger: true, size: 4);
        Add<RoomTriggerSequence>(room, ("player", player), ("enemies", new[] { enemy }), ("partner", partner),
            ("switchTarget", Make("Switch", V(3.5f, 0, -5)).transform), ("camera1", vcam), ("camera2", cam2), ("firstCamDuration", 1f));
        Activate(player, enemy, partner, vcam.gameObject, cam2.gameObject, room);
        agent.SetDestination(V(20, 0, 50));
        Step();
    }

    /// <summary>
    /// Holding W walks the player into the room. Once camera1 reaches priority 30, player and enemy
    /// bodies are kinematic and their movers disabled. For about 60 frames the enemy and partner
    /// stay still. Then camera1 drops to 1 and camera2 rises to 30 while the partner walks to the
    /// switch at (3.5, 0, -5), the player still frozen. About 90 frames later camera2 is back at 1,
    /// PlayerMove is enabled, the body is dynamic again, and both player and enemy advance.
    /// </summary>
    [Fact]
    public void RoomSequence_Freeze_Cam1_PartnerCam2_Unfreeze()
    {
        RoomScene();
        var move = player.GetComponent<PlayerMove>();
        Hold(KeyCode.W);
        Until(() => vcam.Priority == 30, 120);
        Vector3 p = Pos(player), e = Pos(enemy);
        Assert.True(player.GetComponent<Rigidbody>().isKinematic && enemy.GetComponent<Rigidbody>().isKinematic);
        Assert.False(move.enabled || enemy.GetComponent<EnemyMove>().enabled);
        Step(58);
        Near(e, Pos(enemy));
        Near(V(0, 0, -5), Pos(partner));
        Step(3);
        Assert.True(vcam.Priority == 1 && cam2.Priority == 30);
        Step(60);
        Near(V(3.5f, 0, -5), Pos(partner));
        Near(p, Pos(player));
        Step(32);
        Assert.Equal(1, cam2.Priority);
        Assert.True(move.enabled && !player.GetComponent<Rigidbody>().isKinematic);
        Step(3);
        Assert.True(Pos(player).z > p.z && Pos(enemy).z > e.z);
    }

    /// <summary>
    /// Re-entering the room after the sequence has ended, 200 frames on, does not start it again.
    /// </summary>
    [Fact]
    public void RoomSequence_RunsOnce()
    {
        RoomScene();
        Move(player, 0, 0, 10);
        Step(200);
        Move(player, 0, 0, 0);
        Move(player, 0, 0, 10);
        Assert.Equal(1, vcam.Priority);
        Assert.True(player.GetComponent<PlayerMove>().enabled);
    }
}
