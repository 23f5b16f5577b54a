/*
 * Scene tests for player movement, pushing, hiding, partner swapping and camera behaviours. Each
 * test builds a few objects with Make and Add, activates them, and drives input through EngineHost
 * key holds, gamepad controls, mouse motion or direct calls to input callbacks. Most steps use a
 * 0.02 s delta, so expected distances follow from speed × 0.02 per frame. Press here releases the
 * key without a following step, unlike the ItemTests helper.
 */
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

public class PlayerTests : SceneTest
{
    /// <summary>
    /// A camera rotated by pitch and yaw, tagged MainCamera by default; some tests pass a null tag
    /// and hand the camera to the component through a field instead.
    /// </summary>
    static GameObject Cam(float pitch = 0, float yaw = 0, string tag = "MainCamera")
    {
        GameObject c = Make("Cam", default, tag);
        c.transform.rotation = Quaternion.Euler(pitch, yaw, 0);
        Add<Camera>(c);
        return c;
    }

    /// <summary>
    /// A BoxCollider plus a gravity-free Rigidbody, so motion in the tests comes only from the code
    /// being exercised.
    /// </summary>
    static Rigidbody Body(GameObject go, bool trigger = false, bool kinematic = false)
    {
        Add<BoxCollider>(go, ("isTrigger", trigger));
        return Add<Rigidbody>(go, ("useGravity", false), ("isKinematic", kinematic));
    }

    /// <summary>
    /// Holds key for frames steps of 0.02 s, then releases it without stepping; the release takes
    /// effect on the caller's next Step.
    /// </summary>
    static void Press(KeyCode key, int frames = 1)
    {
        EngineHost.Hold(key);
        Step(frames, 0.02f);
        EngineHost.Release(key);
    }

    /// <summary>
    /// Sets the gamepad east button down or up and runs one 0.02 s step.
    /// </summary>
    static void Fire1(bool down)
    {
        EngineHost.Set(Gamepad.current.buttonEast, down);
        Step(1, 0.02f);
    }

    static void Near(Vector3 want, Vector3 got, float tol = 1e-3f) => Assert.True((want - got).magnitude < tol, $"{want} != {got}");

    /// <summary>
    /// D for 10 steps of 0.02 s moves 2 units along x, i.e. 10 units per second, and turns the
    /// player to face +x. B does nothing while kaihi is false. Space sets velocity to forward × 10,
    /// and with kaihi true, B sets it to forward × 20.
    /// </summary>
    [Fact]
    public void PlayerMove_AxesWalkAndTurn_SpaceDashes_BOnlyWhileKaihi()
    {
        GameObject p = Make("Player");
        Rigidbody rb = Body(p);
        var move = Add<PlayerMove>(p);
        Activate(p);
        Press(KeyCode.D, 10);
        Near(new Vector3(2, 0, 0), p.transform.position);
        Assert.True(p.transform.forward.x > 0.9f);
        Press(KeyCode.B);
        Assert.Equal(Vector3.zero, rb.velocity);
        Press(KeyCode.Space);
        Near(p.transform.forward * 10, rb.velocity);
        move.kaihi = true;
        Press(KeyCode.B);
        Near(p.transform.forward * 20, rb.velocity);
    }

    /// <summary>
    /// With the camera pitched 30° and yawed 90°, W walks along +x: 20 steps of 0.02 s cover the 4
    /// units to the goal, passing the key at x = 2. The key is destroyed, the door's M_intera
    /// becomes Active, the clear text shows, and Goal and ClearScene are set. B without avoid
    /// leaves velocity at zero; Space adds forward × 10 and clears isMoving. With avoid set, B adds
    /// forward × 10 to the previous velocity rescaled to length 10.
    /// </summary>
    [Fact]
    public void PlayerMoveController_WalksCameraRelative_TakesKeyAndGoal_Dashes()
    {
        GameObject cam = Cam(30, 90), p = Make("Player"), key = Make("Key", new Vector3(2, 0, 0), "Key");
        GameObject goal = Make("Goal", new Vector3(4, 0, 0), "Goal"), door = Make("Door"), text = Make("Clear");
        Rigidbody rb = Body(p);
        Add<BoxCollider>(key);
        Add<BoxCollider>(goal);
        var lamp = Add<M_intera>(door);
        var pm = Add<PlayerMoveController>(p, ("targetObject", door), ("gameclearText", Add<TextMeshProUGUI>(text)));
        Activate(cam, p, key, goal, door);
        Press(KeyCode.W, 20);
        Near(new Vector3(4, 0, 0), p.transform.position);
        Assert.True(pm.Goal && key == null && lamp.Active && text.activeSelf && pm.ClearScene && pm.isMoving);
        Vector3 v = Vector3.zero;
        Press(KeyCode.B);
        Near(v, rb.velocity);
        Press(KeyCode.Space);
        Assert.False(pm.isMoving);
        Near(v + p.transform.forward * 10, rb.velocity);
        pm.avoid = true;
        v = rb.velocity.normalized * 10;
        Press(KeyCode.B);
        Near(v + p.transform.forward * 10, rb.velocity);
    }

    /// <summary>
    /// The box at z = 0.9 overlaps the player, but a Fire1 press before any physics step grabs
    /// nothing. After two steps, holding Z grabs it. With W and D held together the player stays
    /// put; with W alone it moves 0.3 in five 0.02 s steps (3 units per second), carrying the box
    /// to z = 1.2. Releasing all keys drops the box; Fire1 down grabs and up drops. At x = 5, away
    /// from the box, Fire1 grabs nothing.
    /// </summary>
    [Fact]
    public void PlayerMoveController_ZAndFire1GrabTouchedKeyitem_PushMovesOnlyAlongAxes()
    {
        GameObject cam = Cam(), p = Make("Player"), box = Make("Box", new Vector3(0, 0, 0.9f), "Keyitem");
        Body(p);
        Add<BoxCollider>(box);
        var pm = Add<PlayerMoveController>(p);
        Activate(cam, p, box);
        Fire1(true);
        Fire1(false);
        Assert.Null(box.transform.parent);
        Step(2, 0.02f);
        EngineHost.Hold(KeyCode.Z);
        Step(1, 0.005f);
        EngineHost.Hold(KeyCode.W, KeyCode.D);
        Step(5, 0.02f);
        Assert.True(box.transform.parent == p.transform && pm.oshidasi && pm.isMoving);
        Near(Vector3.zero, p.transform.position);
        EngineHost.Release(KeyCode.D);
        Step(5, 0.02f);
        Near(new Vector3(0, 0, 0.3f), p.transform.position);
        Near(new Vector3(0, 0, 1.2f), box.transform.position);
        EngineHost.ReleaseAll();
        Step(2, 0.02f);
        Assert.True(box.transform.parent == null && !pm.oshidasi);
        Fire1(true);
        Assert.True(box.transform.parent == p.transform && pm.oshidasi);
        Fire1(false);
        Assert.True(box.transform.parent == null && !pm.oshidasi);
        Step(2, 0.02f);
        p.transform.position = new Vector3(5, 0, 0);
        Step(2, 0.02f);
        Fire1(true);
        Assert.Null(box.transform.parent);
    }

    /// <summary>
    /// A kinematic trigger tagged Keyitem at the origin, so a player placed there stands inside it.
    /// </summary>
    static GameObject Keyitem()
    {
        GameObject k = Make("Box", default, "Keyitem");
        Body(k, true, true);
        return k;
    }

    /// <summary>
    /// With the camera yawed 90°, W for 10 steps moves 0.3 along x (1.5 units per second) and turns
    /// the player to face +x. Fire1 grabs the Keyitem the player stands in. S then backs off 0.12
    /// in 10 steps without turning, dragging the box to x = -0.12. A second Keyitem entering and
    /// leaving the player does not stop the Fire1 release from dropping the first.
    /// </summary>
    [Fact]
    public void Y_Player_MoveWalksCameraRelative_Fire1GrabsKeyitemStoodIn()
    {
        GameObject cam = Cam(0, 90), p = Make("Player"), box = Keyitem();
        Body(p);
        var y = Add<Y_Player>(p);
        Activate(cam, p, box);
        Press(KeyCode.W, 10);
        Near(new Vector3(0.3f, 0, 0), p.transform.position);
        Assert.True(p.transform.forward.x > 0.8f);
        Fire1(true);
        Quaternion turn = p.transform.rotation;
        Press(KeyCode.S, 10);
        Assert.True(box.transform.parent == p.transform && y.oshidasi && p.transform.rotation == turn);
        Near(new Vector3(0.18f, 0, 0), p.transform.position);
        Near(new Vector3(-0.12f, 0, 0), box.transform.position);
        GameObject other = Keyitem();
        other.transform.position = p.transform.position;
        Activate(other);
        Step(2, 0.02f);
        other.transform.position = new Vector3(9, 0, 0);
        Step(2, 0.02f);
        Fire1(false);
        Assert.True(box.transform.parent == null && !y.oshidasi);
    }

    /// <summary>
    /// The wall on layer 8 sits at z = 1.05, and W moves the free player to z = 0.3. After Fire1
    /// grabs the box, W no longer advances the player. S for 25 steps returns it to z = 0, and W
    /// for 5 steps while pushing moves it 0.06.
    /// </summary>
    [Fact]
    public void Y_Player_WallStopsForwardMovesOnlyWhilePushing()
    {
        EngineHost.RegisterLayer("Wall", 8);
        GameObject cam = Cam(), p = Make("Player"), box = Keyitem(), wall = Make("Wall", new Vector3(0, 0, 1.05f));
        wall.layer = 8;
        Add<BoxCollider>(wall);
        Body(p);
        Add<Y_Player>(p);
        Activate(cam, p, box, wall);
        Press(KeyCode.W, 10);
        Near(new Vector3(0, 0, 0.3f), p.transform.position);
        Fire1(true);
        Press(KeyCode.W, 10);
        Near(new Vector3(0, 0, 0.3f), p.transform.position);
        Press(KeyCode.S, 25);
        Near(Vector3.zero, p.transform.position);
        Press(KeyCode.W, 5);
        Near(new Vector3(0, 0, 0.06f), p.transform.position);
    }

    /// <summary>
    /// A layer-9 box at z = 1.2, rotated 90° about y, with an empty interactPoints array.
    /// </summary>
    static GameObject Movable()
    {
        GameObject box = Make("Box", new Vector3(0, 0, 1.2f));
        box.layer = 9;
        box.transform.rotation = Quaternion.Euler(0, 90, 0);
        Add<BoxCollider>(box);
        Add<MovableObject>(box, ("interactPoints", new InteractPoint[0]));
        return box;
    }

    /// <summary>
    /// An Animator whose deltaPosition the tests set directly, and a PlayerSensor whose mask 1
    /// &lt;&lt; 9 matches the Movable box's layer.
    /// </summary>
    static GameObject Pusher(out Animator animator)
    {
        GameObject p = Make("Player");
        animator = Add<Animator>(p);
        Add<PlayerSensor>(p, ("movableLayer", (LayerMask)(1 << 9)));
        return p;
    }

    /// <summary>
    /// Wires the PlayerController to a gravity-free Rigidbody and the camera transform, with
    /// _moveSpeed 10.
    /// </summary>
    static (PlayerController, Rigidbody) Controller(GameObject p, GameObject cam)
    {
        Add<CharacterController>(p);
        Add<MeshRenderer>(p);
        var rb = Add<Rigidbody>(p, ("useGravity", false));
        return (Add<PlayerController>(p, ("_camPos", cam.transform), ("_rb", rb), ("_moveSpeed", 10f)), rb);
    }

    /// <summary>
    /// Holding push with deltaPosition (0.02, 0, 0.05) for 4 steps moves the player to (0.08, 0,
    /// 0.2) and the box ahead by 0.2 along z only, to 1.4. Releasing push leaves the box there.
    /// OnMove (0, 1) with the camera yawed 90° gives velocity (2, 0, 0) after ten 0.02 s steps.
    /// </summary>
    [Fact]
    public void PlayerController_PushMovesObjectAheadWhileHeld_OnMovePushesCameraRelative()
    {
        GameObject cam = Cam(0, 90, null), p = Pusher(out Animator anim), box = Movable();
        var (pc, rb) = Controller(p, cam);
        Activate(cam, p, box);
        pc.GetPushInput(new InputAction.CallbackContext(1f));
        anim.deltaPosition = new Vector3(0.02f, 0, 0.05f);
        Step(4);
        Near(new Vector3(0.08f, 0, 0.2f), p.transform.position);
        Near(new Vector3(0, 0, 1.4f), box.transform.position);
        pc.GetPushInput(new InputAction.CallbackContext(0f));
        Step(2);
        Near(new Vector3(0, 0, 1.4f), box.transform.position);
        anim.deltaPosition = Vector3.zero;
        pc.OnMove(new InputAction.CallbackContext(new Vector2(0, 1)));
        Step(10, 0.02f);
        Near(new Vector3(2, 0, 0), rb.velocity);
    }

    /// <summary>
    /// E at the origin, outside the 2-unit locker trigger at x = 3, does not hide. From (3, 0,
    /// -0.5), inside the trigger, E hides the player: the renderer turns off and the position holds
    /// at HidePos (3, 0, 0.5) despite OnMove input. E again shows the player at (3, 0, 1.5), one
    /// unit past HidePos along z.
    /// </summary>
    [Fact]
    public void PlayerController_EInsideHidableHidesInLocker_EAgainLeaves()
    {
        GameObject cam = Cam(0, 0, null), p = Make("Player"), locker = Make("Locker", new Vector3(3, 0, 0), "Hidable");
        GameObject spot = Make("HidePos", new Vector3(3, 0, 0.5f));
        var (pc, _) = Controller(p, cam);
        Add<BoxCollider>(locker, ("isTrigger", true), ("size", new Vector3(2, 2, 2)));
        Add<HidableLocker>(locker, ("hidePos", spot.transform));
        Activate(cam, p, locker, spot);
        Press(KeyCode.E);
        Assert.False(pc.isHidding);
        p.transform.position = new Vector3(3, 0, -0.5f);
        Step(1, 0.02f);
        Press(KeyCode.E);
        pc.OnMove(new InputAction.CallbackContext(new Vector2(1, 0)));
        Step(5, 0.02f);
        Assert.True(pc.isHidding && !p.GetComponent<MeshRenderer>().enabled);
        Near(spot.transform.position, p.transform.position);
        pc.OnMove(new InputAction.CallbackContext(Vector2.zero));
        Press(KeyCode.E);
        Assert.True(!pc.isHidding && p.GetComponent<MeshRenderer>().enabled);
        Near(new Vector3(3, 0, 1.5f), p.transform.position);
    }

    /// <summary>
    /// Animator motion alone leaves the box at z = 1.2. While push is held, four steps of 0.05 move
    /// it to 1.4, and it stays there after push is released.
    /// </summary>
    [Fact]
    public void Y_PlayerController_PushMovesObjectAheadWhileHeld()
    {
        GameObject p = Pusher(out Animator anim), box = Movable();
        var yc = Add<Y_PlayerController>(p);
        Activate(p, box);
        anim.deltaPosition = new Vector3(0, 0, 0.05f);
        Step(2);
        Near(new Vector3(0, 0, 1.2f), box.transform.position);
        yc.GetPushInput(new InputAction.CallbackContext(1f));
        Step(4);
        Near(new Vector3(0, 0, 1.4f), box.transform.position);
        yc.GetPushInput(new InputAction.CallbackContext(0f));
        Step(2);
        Near(new Vector3(0, 0, 1.4f), box.transform.position);
    }

    /// <summary>
    /// The model is a child named YourModelNameHere. EnterCabinet hides it and disables PlayerInput
    /// and the capsule; ExitCabinet turns all three back on.
    /// </summary>
    [Fact]
    public void PlayerHiding_EnterHidesModelInputCapsule_ExitShowsThem()
    {
        GameObject p = Make("Player"), model = Make("YourModelNameHere", default, null, p.transform);
        var input = Add<PlayerInput>(p);
        var capsule = Add<CapsuleCollider>(p);
        var hiding = Add<PlayerHiding>(p);
        Activate(model, p);
        Step();
        hiding.EnterCabinet();
        Assert.False(model.activeSelf || input.enabled || capsule.enabled);
        hiding.ExitCabinet();
        Assert.True(model.activeSelf && input.enabled && capsule.enabled);
    }

    /// <summary>
    /// A starts as the played character and walks to z = 5 in 60 held-W frames. B, one unit behind,
    /// is still at z = -1 twenty frames later, then follows until the gap is between 1.8 and 2.
    /// Space on the switch makes B the played character instead of A. W then moves B 5 units while
    /// A stays at z = 5.
    /// </summary>
    [Fact]
    public void Proto_WasdMovesPlayed_SpaceSwaps_OtherFollowsBeyond3StopsWithin2()
    {
        GameObject a = Make("A"), b = Make("B", new Vector3(0, 0, -1)), sw = Make("Switch");
        var am = Add<Proto_PlayerMove>(a, ("IsPlay", true));
        Add<Proto_Buddy>(a, ("IsPlay", true), ("Player", b));
        var bm = Add<Proto_PlayerMove>(b);
        Add<Proto_Buddy>(b, ("Player", a));
        Add<Proto_PlayerChange>(sw, ("player", a), ("buddy", b));
        Activate(a, b, sw);
        EngineHost.Hold(KeyCode.W);
        Step(60);
        EngineHost.ReleaseAll();
        Near(new Vector3(0, 0, 5), a.transform.position);
        Step(20);
        Near(new Vector3(0, 0, -1), b.transform.position);
        Step(90);
        float gap = Vector3.Distance(a.transform.position, b.transform.position);
        Assert.True(gap < 2 && gap > 1.8f, gap.ToString());
        Press(KeyCode.Space);
        Assert.True(bm.IsPlay && !am.IsPlay);
        Vector3 from = b.transform.position;
        EngineHost.Hold(KeyCode.W);
        Step(60);
        Near(from + new Vector3(0, 0, 5), b.transform.position);
        Near(new Vector3(0, 0, 5), a.transform.position);
    }

    /// <summary>
    /// With the camera pitched 30° and yawed 90°, 60 held-W frames move the player 5 × cos 30° ≈
    /// 4.33 along x, the horizontal part of the pitched forward. Space sets IsHide, which is still
    /// true 110 frames later and false 15 frames after that.
    /// </summary>
    [Fact]
    public void Proto_PlayerMoveCamera_WalksCameraRelative_SpaceHidesFor2s()
    {
        GameObject cam = Cam(30, 90, null), p = Make("Player");
        var m = Add<Proto_PlayerMoveCamera>(p, ("Camera", cam));
        Activate(cam, p);
        EngineHost.Hold(KeyCode.W);
        Step(60);
        EngineHost.ReleaseAll();
        Near(new Vector3(5 * Mathf.Sqrt(3) / 2, 0, 0), p.transform.position);
        Press(KeyCode.Space);
        Step(110);
        Assert.True(m.IsHide);
        Step(15);
        Assert.False(m.IsHide);
    }

    /// <summary>
    /// An orbiting camera 5 units behind a player at the origin, starting at the given pitch.
    /// </summary>
    static GameObject Orbiter(float pitch)
    {
        GameObject c = Make("Cam", new Vector3(0, 0, -5));
        c.transform.rotation = Quaternion.Euler(pitch, 0, 0);
        Add<Brivario_PlayerCamContro>(c, ("player", Make("Player").transform));
        Activate(c);
        return c;
    }

    /// <summary>
    /// A mouse x move of 450 turns the camera 90°, to (-5, 0, 0). Ten frames of full right stick up
    /// then add 20° of pitch, giving rotation (20, 90, 0) and position rotation × back × 5.
    /// </summary>
    [Fact]
    public void Brivario_MouseAndRightStickOrbitCameraRoundPlayer()
    {
        GameObject c = Orbiter(0);
        Step();
        EngineHost.MoveMouse(new Vector2(450, 0));
        Step();
        Near(new Vector3(-5, 0, 0), c.transform.position);
        EngineHost.Set(Gamepad.current.rightStick, new Vector2(0, 1));
        Step(10);
        Near(Quaternion.Euler(20, 90, 0) * Vector3.back * 5, c.transform.position);
        Assert.True(c.transform.rotation == Quaternion.Euler(20, 90, 0));
    }

    /// <summary>
    /// A start pitch of -10 is kept. Holding the stick up clamps pitch at 60, and a large upward
    /// mouse move clamps it at -30.
    /// </summary>
    [Fact]
    public void Brivario_PitchKeepsStartAndStaysWithinLimits()
    {
        GameObject c = Orbiter(-10);
        Step(2);
        Assert.True(c.transform.rotation == Quaternion.Euler(-10, 0, 0), c.transform.eulerAngles.ToString());
        EngineHost.Set(Gamepad.current.rightStick, new Vector2(0, 1));
        Step(60);
        Assert.True(c.transform.rotation == Quaternion.Euler(60, 0, 0));
        EngineHost.Set(Gamepad.current.rightStick, Vector2.zero);
        EngineHost.MoveMouse(new Vector2(0, 1000));
        Step();
        Assert.True(c.transform.rotation == Quaternion.Euler(-30, 0, 0));
    }

    /// <summary>
    /// M_camera keeps its start offset (0, 5, -5), so with the player at (3, 0, 2) it sits at (3,
    /// 5, -3). The orbit camera sits at the player plus (0, 1, -5). Holding the right arrow for 60
    /// frames yaws it -30° while it stays 5 units behind (3, 1, 2).
    /// </summary>
    [Fact]
    public void Cameras_FollowAtStartOffset_SitBehindPlayer_ArrowsOrbit()
    {
        GameObject p = Make("Player", new Vector3(1, 0, 1)), follow = Make("Follow", new Vector3(1, 5, -4)), orbit = Make("Orbit");
        Add<M_camera>(follow, ("player", p));
        Add<Proto_CameraMove>(orbit, ("Player", p));
        Add<Proto_CameraRotate>(orbit, ("Player", p));
        Activate(p, follow, orbit);
        Step();
        p.transform.position = new Vector3(3, 0, 2);
        Step();
        Near(new Vector3(3, 5, -3), follow.transform.position);
        Near(new Vector3(3, 1, -3), orbit.transform.position);
        EngineHost.Hold(KeyCode.RightArrow);
        Step(60);
        Near(Quaternion.Euler(0, -30, 0) * Vector3.forward, orbit.transform.forward);
        Near(new Vector3(3, 1, 2) + Quaternion.Euler(0, -30, 0) * Vector3.back * 5, orbit.transform.position);
    }

    /// <summary>
    /// Priority is 10 while the player is outside, 20 once the player's body is inside the 4×2×4
    /// zone, and 1 one step after it leaves.
    /// </summary>
    [Fact]
    public void M_camera_chenge_PlayerInsideRaisesPriority_LeavingDropsTo1()
    {
        GameObject zone = Make("Zone"), vcam = Make("VCam"), p = Make("Player", new Vector3(10, 0, 0), "Player");
        var cam = Add<CinemachineVirtualCamera>(vcam);
        Add<BoxCollider>(zone, ("isTrigger", true), ("size", new Vector3(4, 2, 4)));
        Add<M_camera_chenge>(zone, ("virtualCamera", cam));
        Body(p);
        Activate(zone, vcam, p);
        Step(2, 0.02f);
        Assert.Equal(10, cam.Priority);
        p.transform.position = Vector3.zero;
        Step(2, 0.02f);
        Assert.Equal(20, cam.Priority);
        p.transform.position = new Vector3(10, 0, 0);
        Step(1, 0.02f);
        Assert.Equal(1, cam.Priority);
    }
}
