/*
 * Runs each enemy type through a simulated scene and checks positions, destinations, state names
 * and counters. The constructor builds a main camera, a player whose PlayerController gets that
 * camera and a kinematic rigidbody, and a sound manager. Each test then adds enemies, walls, lamps
 * or traps, advances the scene with Step, and sets or reads fields by name. Sight-blocking walls
 * sit on layer 8, registered as Obstacle, which is the only layer in every enemy's obstacle mask.
 * Dispose fails a test if the host recorded an error.
 */
using System.Linq;
using CriWare;
using DorvaDex.Sound;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using Xunit;

public class EnemyTests : SceneTest, System.IDisposable
{
    const int Wall = 8;
    readonly GameObject cam;
    readonly PlayerController pc;
    Transform P => pc.transform;

    /// <summary>
    /// xUnit builds a new instance per test, so each test gets a fresh camera and player; the
    /// player starts at (0, 0, 60), out of every enemy's sight until a test moves it.
    /// </summary>
    public EnemyTests()
    {
        EngineHost.RegisterLayer("Obstacle", Wall);
        cam = Make("Cam", new Vector3(0, 5, -10), "MainCamera");
        Add<Camera>(cam);
        GameObject p = Make("Player", V(0, 60), "Player");
        Add<BoxCollider>(p);
        Add<MeshRenderer>(p);
        // The rigidbody is kinematic, so the stub's Integrate skips the player and it stays
        // wherever a test puts it.
        pc = Add<PlayerController>(p, ("_camPos", cam.transform), ("_rb", Add<Rigidbody>(p, ("isKinematic", true))));
        Activate(MakeSoundManager(), cam, p);
    }

    public void Dispose() => Assert.Empty(EngineHost.Errors);

    static Vector3 V(float x, float z) => new Vector3(x, 0, z);
    static Transform[] Pts(params Vector3[] ps) => ps.Select(p => Make("wp", p).transform).ToArray();
    static NavMeshAgent Agent(Component c) => c.GetComponent<NavMeshAgent>();
    static string State(object ai) => Get<object>(ai, "currentState").ToString();
    static int Screams() => CriAtomExPlayer.Playbacks.Count(p => p.Sheet == "EnemyCue" && p.CueId == 20);
    /// <summary>
    /// Each AI type shows a chase differently: TracingEnemyAI by isChasing, ghost_copy_M by an
    /// alertValue above zero, and the others by a state name starting with Chase, which matches
    /// both ChasePlayer and Chase.
    /// </summary>
    static bool Chasing(MonoBehaviour ai) => ai is TracingEnemyAI t ? t.isChasing : ai is ghost_copy_M g ? g.alertValue > 0 : State(ai).StartsWith("Chase");

    /// <summary>
    /// The wall is a 4 by 4 by 0.5 box centred one unit up, so Block(V(0, 3)) spans x -2 to 2, y -1
    /// to 3 and z 2.75 to 3.25.
    /// </summary>
    static GameObject Block(Vector3 at, int layer = Wall)
    {
        GameObject w = Make("Wall", at + Vector3.up);
        w.layer = layer;
        Add<BoxCollider>(w, ("size", new Vector3(4, 4, 0.5f)));
        Activate(w);
        return w;
    }

    /// <summary>
    /// Only Canvas and its Fill Image are activated; Bar itself goes to the ghost as
    /// alertBarPrefab.
    /// </summary>
    static GameObject Bar()
    {
        GameObject bar = Make("Bar"), canvas = Make("Canvas", default, null, bar.transform), fill = Make("Fill", default, null, canvas.transform);
        Add<Image>(fill);
        Activate(canvas, fill);
        return bar;
    }

    // kind: 0 TracingEnemyAI, 1 TracingEnemyAI_M_copy, 2 TracingEnemyFormGPT, 3 Enemy_roommove, 4 ghost_copy_M
    MonoBehaviour Enemy(int kind, Vector3 at, params Vector3[] wps)
    {
        GameObject go = Make("Enemy", at, "Enemy");
        Add<NavMeshAgent>(go);
        Add<MeshRenderer>(go);
        // Layer 8's bit gives a mask of 256, so only Obstacle-layer colliders count.
        LayerMask mask = 1 << Wall;
        Transform[] w = Pts(wps.Length > 0 ? wps : new[] { at });
        // Kinds 3 and 4 get no player, and kind 1 alone also gets an enemy reference and an
        // EnemySoundManager.
        MonoBehaviour ai = kind switch
        {
            0 => Add<TracingEnemyAI>(go, ("waypoints", w), ("player", P), ("obstacleMask", mask)),
            1 => Add<TracingEnemyAI_M_copy>(go, ("waypoints", w), ("player", P), ("obstacleMask", mask), ("enemy", go)),
            2 => Add<TracingEnemyFormGPT>(go, ("waypoints", w), ("player", P), ("obstacleMask", mask)),
            3 => Add<Enemy_roommove>(go, ("obstacleMask", mask), ("visibilityDelay", 0f)),
            _ => Add<ghost_copy_M>(go, ("obstacleMask", mask), ("patrolPoints", w), ("viewMaterial", new Material()), ("alertBarPrefab", Bar())),
        };
        if (kind == 1) Add<EnemySoundManager>(go, ("enemy", go), ("listener", P.gameObject));
        Activate(go);
        return ai;
    }

    [Theory, InlineData(0), InlineData(1), InlineData(2), InlineData(3), InlineData(4)]
    public void Sight_NeedsRadiusConeAndAClearLine(int kind)
    {
        MonoBehaviour ai = Enemy(kind, V(0, 0));
        GameObject wall = Block(V(0, 3));
        // For kinds 0 to 2 the gizmo test pins a radius of 10 and 45 degrees either side of
        // forward. With the enemy at the origin, (0, 0, 12) is too far, (9, 0, 3) is about 9.5
        // away but 72 degrees off the +z axis, and (0, 0, 6) is behind the wall at z 3.
        foreach (Vector3 p in new[] { V(0, 12), V(9, 3), V(0, 6) })
        {
            P.position = p;
            Step(10);
            Assert.False(Chasing(ai), p.ToString());
        }
        // The Obstacle wall moves beyond the player to z 8 and a layer-0 wall replaces it at z 3;
        // the mask skips layer 0, so (0, 0, 6) is now in clear view.
        wall.transform.position = new Vector3(0, 1, 8);
        Block(V(0, 3), 0);
        // Only kinds 0 to 2 are hidden from and must not chase; kinds 3 and 4 still see the player
        // and must chase.
        pc.isHidding = kind < 3;
        Step(10);
        Assert.Equal(kind >= 3, Chasing(ai));
        pc.isHidding = false;
        Step(10);
        Assert.True(Chasing(ai));
    }

    [Fact]
    public void TracingEnemyAI_PatrolsChasesOnSightAndGivesUpWhenThePlayerHides()
    {
        var ai = (TracingEnemyAI)Enemy(0, V(0, 0), V(4, 0), V(-4, 0));
        Step(180);
        // xUnit rounds both values to one decimal, so x within about 0.05 of 2 passes.
        Assert.Equal(2f, ai.transform.position.x, 1);
        Assert.Equal(V(-4, 0), Agent(ai).destination);
        // The stub agent faces its flat direction of travel, so while the enemy heads for x -4,
        // the player 5 units along -x is straight ahead.
        P.position = ai.transform.position + V(-5, 0);
        Step(36);
        Assert.True(ai.isChasing);
        Assert.Equal(2f, Vector3.Distance(ai.transform.position, P.position), 1);
        // Hiding in the open ends the chase only after a delay: the enemy is still chasing after
        // 174 steps and has given up within 12 more.
        pc.isHidding = true;
        Step(174);
        Assert.True(ai.isChasing);
        Step(12);
        Assert.False(ai.isChasing);
        Assert.Equal(V(-4, 0), Agent(ai).destination);
    }

    [Fact]
    public void TracingEnemyAI_GivesUpAfterChaseTimeoutAndResumesAtTheNearestWaypoint()
    {
        var ai = (TracingEnemyAI)Enemy(0, V(0, 0), V(0, -20), V(10, 0), V(0, 20));
        ai.chaseTimeout = 1f;
        P.position = V(0, -5);
        Step(10);
        Assert.True(ai.isChasing);
        P.position = V(30, -5);
        // The player is now out of sight; still chasing after 54 steps and over 12 steps later
        // brackets the chaseTimeout of 1 set above.
        Step(54);
        Assert.True(ai.isChasing);
        Step(12);
        Assert.False(ai.isChasing);
        // The enemy is expected near z -5 with x between 0 and 30. From there (10, 0, 0) beats (0,
        // 0, -20), since (x - 10)² + 25 < x² + 225 whenever x > -5, giving 11.2 against 15 at (0,
        // 0, -5).
        Assert.Equal(V(10, 0), Agent(ai).destination);
        Step(180);
        Assert.Equal(V(0, 20), Agent(ai).destination);
    }

    [Theory, InlineData(1), InlineData(2)]
    public void Hunters_InvestigateChaseSearchAndReturnToTheInvestigation(int kind)
    {
        MonoBehaviour ai = Enemy(kind, V(0, 0), V(4, 0), V(-4, 0));
        Step(150);
        Assert.Equal(V(-4, 0), Agent(ai).destination);
        Vector3 spot = ai.transform.position + V(8, 0);
        Call(ai, "TriggerSoundInvestigation", spot);
        Step(30);
        Assert.Equal("InvestigateSound", State(ai));
        Assert.Equal(spot, Agent(ai).destination);
        P.position = ai.transform.position + V(3, 0);
        Step(10);
        Assert.Equal("ChasePlayer", State(ai));
        pc.isHidding = true;
        Step(186);
        Assert.Equal("SearchLostTarget", State(ai));
        Assert.Equal(P.position, Agent(ai).destination);
        Step(186);
        Assert.Equal("InvestigateSound", State(ai));
        Assert.Equal(spot, Agent(ai).destination);
        // Screams and the return to patrol are checked only for kind 1, the only kind that Enemy
        // gives an EnemySoundManager.
        if (kind == 2) return;
        Assert.Equal(3, Screams());
        Step(360);
        Assert.Equal("Patrol", State(ai));
    }

    [Fact]
    public void Hunter_LosingSightSearchesTheLastSpotForSearchDurationThenResumesTheInvestigation()
    {
        var ai = (TracingEnemyAI_M_copy)Enemy(1, V(0, 0), V(0, 8), V(0, -8));
        ai.chaseTimeout = 1f;
        Step();
        Call(ai, "TriggerSoundInvestigation", ai.transform.position);
        Step(20);
        P.position = V(0, 5);
        Step(10);
        Assert.Equal("ChasePlayer", State(ai));
        // The destination asserted below is (30, 0, 5), where the player was moved after leaving
        // sight, not (0, 0, 5), where it was seen.
        P.position = V(30, 5);
        Step(54);
        Assert.Equal("ChasePlayer", State(ai));
        Step(12);
        Assert.Equal("SearchLostTarget", State(ai));
        Assert.Equal(V(30, 5), Agent(ai).destination);
        P.position = V(0, 60);
        // With the player far off, 165 steps still searching and 20 more investigating bracket the
        // search duration; speed 2 is expected while investigating.
        Step(165);
        Assert.Equal("SearchLostTarget", State(ai));
        Step(20);
        Assert.Equal("InvestigateSound", State(ai));
        Assert.Equal(2f, Agent(ai).speed);
        Assert.Equal(3, Screams());
    }

    PatrolManager Rooms()
    {
        // Each room box is 16 by 2 by 16, so room A spans x and z -8 to 8 and room B spans x 92 to
        // 108; each room's single patrol point lies inside it.
        GameObject pm = Make("PatrolManager"), a = Make("A", V(0, 0), "RoomA"), b = Make("B", V(100, 0), "RoomB");
        Add<BoxCollider>(a, ("size", new Vector3(16, 2, 16)));
        Add<BoxCollider>(b, ("size", new Vector3(16, 2, 16)));
        var m = Add<PatrolManager>(pm, ("roomAPoints", Pts(V(3.3f, 2.7f))), ("roomBPoints", Pts(V(101.7f, 2.3f))));
        Activate(pm, a, b);
        return m;
    }

    Enemy_roommove Roamer(Vector3 at, float lifetime)
    {
        var r = (Enemy_roommove)Enemy(3, at);
        r.visibilityDelay = 0.5f;
        r.lifetime = lifetime;
        Agent(r).stoppingDistance = 0.2f;
        return r;
    }

    static Light Lamp(Vector3 at, LightType type = LightType.Point)
    {
        GameObject go = Make("Lamp", at);
        Add<BoxCollider>(go);
        Light l = Add<Light>(go, ("type", type));
        Activate(go);
        return l;
    }

    [Fact]
    public void Roommove_FadesInPatrolsItsRoomChasesOnSightAndFadesOutAfterLifetime()
    {
        PatrolManager pm = Rooms();
        Enemy_roommove r = Roamer(V(1, 1), 3f);
        Material m = r.GetComponent<Renderer>().material;
        Step(2);
        Assert.Equal(0f, m.color.a);
        Step(90);
        Assert.Equal(1f, m.color.a);
        Step(60);
        Assert.Equal("Patrol", State(r));
        Assert.True(Vector3.Distance(r.transform.position, pm.roomAPoints[0].position) <= 0.2f);
        P.position = r.transform.position + r.transform.forward * 4;
        Step(30);
        Assert.Equal("Chase", State(r));
        Assert.Equal(P.position, Agent(r).destination);
        P.position = V(0, 60);
        // The roamer is back on patrol 176 steps after losing the player, and 6 steps later it is
        // disappearing as lifetime 3 ends.
        Step(176);
        Assert.Equal("Patrol", State(r));
        Step(6);
        Assert.Equal("Disappear", State(r));
        Step(30);
        // At one-decimal precision, alpha must round to 0.5 halfway through the fade.
        Assert.Equal(0.5f, m.color.a, 1);
        Step(30);
        // Assert.True(r) and r == null use UnityEngine.Object's bool conversion and equality,
        // which treat a destroyed object as null: alive after the fade, gone one step later.
        Assert.True(r);
        Assert.Equal(0f, m.color.a, 3);
        Step();
        Assert.True(r == null);
    }

    [Fact]
    public void Roommove_TintsNearPointLightsThenRestoresThemAndRevivesHiddenGhostsNearby()
    {
        Rooms();
        // The point and spot lamps are both 6 units from the ghost and the far point lamp is 40
        // away, which separates light type from distance.
        Light near = Lamp(V(6, 0)), spot = Lamp(V(-6, 0), LightType.Spot), far = Lamp(V(40, 0));
        GameObject prefab = Make("Roamer");
        Add<NavMeshAgent>(prefab);
        Add<MeshRenderer>(prefab);
        Add<Enemy_roommove>(prefab, ("lifetime", 1f), ("visibilityDelay", 0f));
        var g = (ghost_copy_M)Enemy(4, V(0, 0));
        var other = (ghost_copy_M)Enemy(4, V(0, 30));
        g.objectToSpawnOnDisappear = prefab;
        other.gameObject.SetActive(false);
        P.position = V(0, 5);
        // 310 steps with the player 5 units away take the first ghost's alert to its maximum.
        Step(310);
        Assert.False(g.gameObject.activeSelf);
        P.position = V(0, 60);
        Step(2);
        Assert.Equal(new[] { Color.red, Color.white, Color.white }, new[] { near.color, spot.color, far.color });
        Step(150);
        Assert.Null(Object.FindObjectOfType<Enemy_roommove>());
        Assert.Equal(Color.white, near.color);
        Assert.True(g.gameObject.activeSelf);
        Assert.Equal(0f, g.alertValue);
        Assert.False(other.gameObject.activeSelf);
    }

    [Fact]
    public void Roommove_RelocateAndRestartStartsOverInTheOtherRoom()
    {
        PatrolManager pm = Rooms();
        Light near = Lamp(V(6, 0));
        Enemy_roommove r = Roamer(V(1, 1), 1f);
        Step(120);
        Assert.Equal("Disappear", State(r));
        r.RelocateAndRestart(V(99, -1));
        Step(2);
        Assert.Equal(0f, r.GetComponent<Renderer>().material.color.a);
        Assert.Equal(Color.white, near.color);
        Step(70);
        Assert.True(r);
        Assert.Equal("Patrol", State(r));
        Assert.Equal(pm.roomBPoints[0].position, Agent(r).destination);
    }

    [Fact]
    public void Ghost_AlertRisesWhileSeenFacingThePlayerWithMeshAndBarThenFalls()
    {
        var g = (ghost_copy_M)Enemy(4, V(0, 0), V(0, -4), V(0, 4));
        Step(30);
        P.position = g.transform.position + new Vector3(3, 0, 4);
        Step(60);
        // The player is 5 units away. The alert is about 20 after 60 steps in view, then about 10
        // after 60 steps out of view and 0 after 66 more, so it rises about twice as fast as it
        // falls.
        Assert.InRange(g.alertValue, 19f, 21f);
        Assert.True(Agent(g).isStopped);
        Assert.True(Vector3.Angle(g.transform.forward, P.position - g.transform.position) < 2);
        Transform view = g.transform.Find("ViewMesh");
        Assert.Equal(42, view.GetComponent<MeshFilter>().mesh.vertices.Length);
        Assert.Equal(15f, view.GetComponent<MeshFilter>().mesh.vertices[1].magnitude, 3);
        Assert.Equal(new Color(1, 0, 0, 0.2f), view.GetComponent<MeshRenderer>().material.color);
        Image fill = Object.FindObjectOfType<Image>();
        Assert.Equal(g.alertValue / 100f, fill.fillAmount);
        Assert.Equal(Color.red, fill.color);
        Assert.Equal(g.transform.position + Vector3.up * 2.2f, fill.transform.position);
        P.position = V(0, 60);
        Step(60);
        Assert.InRange(g.alertValue, 9f, 11f);
        Assert.Equal(Color.green, fill.color);
        Step(66);
        Assert.Equal(0f, g.alertValue);
        Assert.False(Agent(g).isStopped);
    }

    [Fact]
    public void Ghost_AlertClampsAtZeroAndAtAlertMaxSpawnsAndHidesItself()
    {
        var g = (ghost_copy_M)Enemy(4, V(0, 0));
        GameObject body = Make("Body", default, null, g.transform);
        Activate(body);
        g.bodyToDisable = body;
        g.objectToSpawnOnDisappear = Make("Spawn");
        Step(60);
        Assert.Equal(0f, g.alertValue);
        P.position = V(0, 5);
        // 294 steps in view leave the ghost active and 12 more hide it, bracketing the moment the
        // alert reaches its maximum.
        Step(294);
        Assert.True(g.gameObject.activeSelf);
        Step(12);
        Assert.False(g.gameObject.activeSelf || body.activeSelf);
        Assert.Null(GameObject.Find("Bar"));
        Assert.Equal(new Vector3(0, -0.5f, 0), Assert.Single(Object.FindObjectsOfType<Transform>(), t => t.name == "Spawn").position);
    }

    [Fact]
    public void ProtoEnemy_SwaysChasesWhileThePlayerIsInTheTriggerAndFreezesWhileHidden()
    {
        // The zone's 6 by 2 by 6 box centred at x 10 spans x 7 to 13 and z -3 to 3, so the player
        // is outside it at x 20 and x 30 and inside at x 10.
        GameObject player = Make("Proto", V(20, 0), "Player"), zone = Make("Zone", V(10, 0)), enemy = Make("ProtoEnemy");
        Add<Rigidbody>(player, ("isKinematic", true));
        Add<BoxCollider>(player);
        var hide = Add<Proto_PlayerMoveCamera>(player, ("Camera", cam));
        Add<BoxCollider>(zone, ("isTrigger", true), ("size", new Vector3(6, 2, 6)));
        var trigger = Add<Proto_Trigger>(zone);
        Add<Proto_EnemyChase>(enemy, ("Player", player), ("Chase", zone));
        Activate(player, zone, enemy);
        Step(189);
        Assert.InRange(enemy.transform.position.z, 7.8f, 8.1f);
        Step(188);
        Assert.InRange(enemy.transform.position.z, -0.1f, 0.2f);
        player.transform.position = V(10, 0);
        Step(30);
        Assert.True(trigger.StartChase);
        Assert.InRange(Vector3.Distance(enemy.transform.position, player.transform.position), 7.9f, 8.3f);
        EngineHost.Hold(KeyCode.Space);
        Step();
        EngineHost.ReleaseAll();
        Vector3 frozen = enemy.transform.position;
        Step(60);
        Assert.Equal(frozen, enemy.transform.position);
        Step(90);
        Assert.False(hide.IsHide);
        Assert.True(Vector3.Distance(enemy.transform.position, player.transform.position) < 7);
        player.transform.position = V(30, 0);
        // x is sampled three steps after the exit; from then on the enemy must not move along x.
        Step(3);
        float x = enemy.transform.position.x;
        Step(30);
        Assert.False(trigger.StartChase);
        Assert.Equal(x, enemy.transform.position.x);
    }

    static EnemyMove Walker(Vector3 at)
    {
        GameObject go = Make("Walker", at, "Enemy");
        Add<Rigidbody>(go, ("isKinematic", true));
        Add<BoxCollider>(go);
        Add<NavMeshAgent>(go);
        var m = Add<EnemyMove>(go);
        Activate(go);
        Agent(m).SetDestination(at + V(0, 30));
        return m;
    }

    [Fact]
    public void WireTrap_StunsTheFirstEnemyForTThenStandsItUpAndRemovesItself()
    {
        // The trap's default 1-unit trigger sits at z 3 on the walkers' path; a starts at z 0 and
        // b 1.5 units behind it, so a arrives first.
        GameObject trap = Make("Trap", V(0, 3));
        Add<BoxCollider>(trap, ("isTrigger", true));
        Add<WireTrap>(trap, ("T", 1f));
        Activate(trap);
        EnemyMove a = Walker(V(0, 0)), b = Walker(V(0, -1.5f));
        Step(60);
        Assert.True(a.StanBool);
        Assert.Equal(90f, a.transform.eulerAngles.x, 1);
        Vector3 held = a.transform.position;
        Step(60);
        Assert.Equal(held, a.transform.position);
        Assert.True(a.transform.eulerAngles.x > 45);
        Assert.False(b.StanBool);
        Assert.Equal(0f, b.transform.eulerAngles.x);
        Assert.True(b.transform.position.z > 4);
        Step(96);
        Assert.False(a.StanBool);
        Assert.Equal(0f, a.transform.eulerAngles.x);
        Assert.True(a.transform.position.z > held.z);
        // With the default use count the trap is gone after one stun; the second trap's UseNum 2
        // must stun c and then d before it is removed.
        Assert.True(trap == null);
        trap = Make("Trap", V(10, 3));
        Add<BoxCollider>(trap, ("isTrigger", true));
        Add<WireTrap>(trap, ("T", 1f), ("UseNum", 2));
        Activate(trap);
        EnemyMove c = Walker(V(10, 0)), d = Walker(V(10, -1.5f));
        Step(205);
        Assert.True(!c.StanBool && d.StanBool && trap != null);
        Assert.Equal(0f, c.transform.eulerAngles.x);
        Step(30);
        Assert.True(!d.StanBool && trap == null);
        Assert.Equal(0f, d.transform.eulerAngles.x);
    }

    [Fact]
    public void HidableLocker_HidesThePlayerAtHidePosSendsItsTrackerBackAndLetsThemOut()
    {
        var ai = (TracingEnemyAI)Enemy(0, V(0, -5), V(0, -5), V(-10, -5));
        // V(0, 0.5f) is (0, 0, 0.5), so the hide spot is half a unit along z from the locker, and
        // the exit asserted later at (0, 0, 1.5) is one more unit along z.
        GameObject locker = Make("Locker", V(0, 0), "Hidable"), spot = Make("HidePos", V(0, 0.5f));
        Add<BoxCollider>(locker, ("isTrigger", true), ("size", new Vector3(2, 2, 2)));
        Add<HidableLocker>(locker, ("hidePos", spot.transform), ("Tracker", ai));
        Activate(locker);
        P.position = V(0, 0);
        Step(30);
        Assert.True(ai.isChasing);
        EngineHost.Hold(KeyCode.E);
        Step();
        EngineHost.ReleaseAll();
        Assert.Equal(spot.transform.position, P.position);
        Assert.True(pc.isHidding && !P.GetComponent<Renderer>().enabled);
        // Entering the locker ends the chase within the same step, unlike hiding in the open,
        // which took over 174 steps in the patrol test.
        Assert.False(ai.isChasing);
        Assert.Equal(V(0, -5), Agent(ai).destination);
        Step(2);
        EngineHost.Hold(KeyCode.E);
        Step();
        Assert.Equal(V(0, 1.5f), P.position);
        Assert.True(!pc.isHidding && P.GetComponent<Renderer>().enabled);
    }

    [Fact]
    public void SoundEmitter_SendsEveryHunterToInvestigateItsPosition()
    {
        // The hunters start about 7.8 units from the noise at (0, 0, 6), so being within 6.5 after
        // 60 steps means each has moved toward it.
        MonoBehaviour a = Enemy(1, V(-5, 0), V(-5, -10)), b = Enemy(1, V(5, 0), V(5, -10));
        Step(10);
        GameObject noise = Make("Noise", V(0, 6));
        Add<SoundEmitter>(noise);
        Activate(noise);
        Step(60);
        foreach (MonoBehaviour e in new[] { a, b })
        {
            Assert.Equal("InvestigateSound", State(e));
            Assert.Equal(V(0, 6), Agent(e).destination);
            Assert.True(Vector3.Distance(e.transform.position, V(0, 6)) < 6.5f);
        }
        Assert.Equal(2, Screams());
        Assert.True(noise == null);
    }

    [Fact]
    public void Gizmos_DrawTheViewRadiusAndConeEdgesAroundTheEnemysYaw()
    {
        foreach (int kind in new[] { 0, 1, 2 })
        {
            MonoBehaviour ai = Enemy(kind, V(30 * kind, 0));
            // Yaw 90 turns forward to +x; with s = √50 ≈ 7.07, each cone edge (s, 0, ±s) is 10
            // long, the view radius, at 45 degrees either side.
            ai.transform.rotation = Quaternion.Euler(0, 90, 0);
            Gizmos.Drawn.Clear();
            EngineHost.DrawGizmosSelected(ai.gameObject);
            Vector3 o = ai.transform.position;
            float s = Mathf.Sqrt(50);
            Assert.Equal(new[] { ("sphere", o, new Vector3(10, 0, 0)), ("line", o, o + new Vector3(s, 0, s)), ("line", o, o + new Vector3(s, 0, -s)) },
                Gizmos.Drawn.Select(d => (d.shape, d.a, d.b)));
        }
    }
}
