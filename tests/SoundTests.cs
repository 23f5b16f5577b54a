using System.Linq;
using CriWare;
using DorvaDex.Sound;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class SoundTests : SceneTest
{
    static CriAtomExPlayback[] Cue(string sheet, int id) => CriAtomExPlayer.Playbacks.Where(p => p.Sheet == sheet && p.CueId == id).ToArray();
    static int[] Cues(string sheet) => CriAtomExPlayer.Playbacks.Where(p => p.Sheet == sheet).Select(p => p.CueId).ToArray();

    static SoundManager Manager(int lisnerMode, out GameObject listener, out GameObject cam, out GameObject head)
    {
        listener = Make("Listener");
        cam = Make("Camera", new Vector3(0, 5, -8));
        head = Make("Head", new Vector3(1, 2, 3));
        GameObject go = MakeSoundManager();
        var sm = Add<SoundManager>(go, ("mode", 0), ("lisnerMode", lisnerMode), ("listenerObj", listener), ("cameraObj", cam), ("playerHead", head));
        Activate(go, listener, cam, head);
        return sm;
    }

    static PlayerSoundManager PlayerScene(float enemyZ, out GameObject enemy)
    {
        GameObject cam = Make("Main Camera", new Vector3(0, 6, -8), "MainCamera");
        Add<Camera>(cam);
        GameObject player = Make("Player");
        Add<Rigidbody>(player, ("isKinematic", true));
        Add<PlayerMoveController>(player);
        enemy = Make("Enemy", new Vector3(0, 0, enemyZ));
        GameObject sound = MakeSoundManager();
        var psm = Add<PlayerSoundManager>(sound, ("heartRate", 60), ("heartRateMaxDist", 20f), ("heartRateMinDist", 5f),
            ("minHeartRate", 60), ("maxHeartRate", 120), ("heartbeatVolMaxDist", 20f), ("heartbeatVolMinDist", 5f),
            ("minHeartbeatVol", 0.2f), ("maxHeartbeatVol", 1f));
        Activate(cam, player, enemy, sound);
        return psm;
    }

    [Fact]
    public void SoundManager_AppliesModeMovesListenerToHeadAndPlaysClearCue()
    {
        SoundManager sm = Manager(0, out GameObject listener, out _, out GameObject head);
        Step();
        Assert.True(CriAtomExAsr.BinauralizerEnabled);
        Assert.Equal(new Vector3(1, 2, 3), listener.transform.position);
        head.transform.position = new Vector3(4, 2, 0);
        Set(sm, "mode", 1);
        Step();
        Assert.False(CriAtomExAsr.BinauralizerEnabled);
        Assert.Equal(new Vector3(4, 2, 0), listener.transform.position);
        sm.ClearSound();
        Assert.Equal(new[] { 1 }, Cues("SystemCue"));
    }

    [Fact]
    public void SoundManager_ListenerFollowsCameraInCameraMode()
    {
        Manager(1, out GameObject listener, out GameObject cam, out _);
        Step();
        Assert.Equal(new Vector3(0, 5, -8), listener.transform.position);
        cam.transform.position = new Vector3(2, 5, -6);
        Step();
        Assert.Equal(new Vector3(2, 5, -6), listener.transform.position);
    }

    [Fact]
    public void PlayerSound_HeartbeatFootstepsAndCues()
    {
        PlayerSoundManager psm = PlayerScene(10, out _);
        Step(1, .05f);
        Assert.Equal(2 / 3f, Assert.Single(Cue("PlayerCue", 1)).Aisac["HeartbeatVolAisac"], 3);
        Step(3, .05f);
        Assert.Single(Cue("PlayerCue", 1));
        Step(1, .05f);
        Assert.Equal(2, Cue("PlayerCue", 1).Length);
        EngineHost.Hold(KeyCode.W);
        Step(12, .05f);
        Assert.Equal(2, Cue("PlayerCue", 0).Length);
        EngineHost.ReleaseAll();
        Step(8, .05f);
        Assert.Equal(2, Cue("PlayerCue", 0).Length);
        psm.SndRubbingClothes(); psm.SndItemThrow(); psm.SndHide(); psm.SndPush(); psm.SndGrab();
        Assert.Equal(new[] { 2, 10, 11, 20, 21 }, Cues("PlayerCue").Where(c => c > 1));
    }

    [Fact]
    public void Heartbeat_RateAndVolumeFollowDistanceClampedAtMinAndMax()
    {
        PlayerSoundManager psm = PlayerScene(30, out GameObject enemy);
        Step();
        foreach (var (d, rate, vol) in new[] { (2f, 120, 1f), (5f, 120, 1f), (12.5f, 90, .5f), (20f, 60, .2f), (30f, 60, .2f) })
        {
            enemy.transform.position = new Vector3(0, 0, d);
            psm.SndHeartbeat(true);
            Assert.Equal(rate, Get<int>(psm, "heartRate"));
            Assert.Equal(20f / rate, Get<float>(psm, "heartbeatInterval"), 4);
            Assert.Equal(vol, CriAtomExPlayer.Playbacks.Last().Aisac["HeartbeatVolAisac"], 3);
        }
    }

    [Fact]
    public void SndPush_PlaysOnceUntilPushStop()
    {
        PlayerSoundManager psm = PlayerScene(30, out _);
        Step();
        psm.SndGrab();
        psm.PushStop();
        Assert.True(Cue("PlayerCue", 21)[0].IsPlaying);
        psm.SndPush();
        psm.SndPush();
        CriAtomExPlayback push = Assert.Single(Cue("PlayerCue", 20));
        psm.PushStop();
        Assert.False(push.IsPlaying);
        psm.SndPush();
        Assert.True(Cue("PlayerCue", 20)[1].IsPlaying);
    }

    [Fact]
    public void EnemySound_FootstepsEverySecondAt3dPositionsAndCues()
    {
        Manager(0, out GameObject listener, out _, out GameObject head);
        GameObject enemy = Make("Enemy", new Vector3(3, 0, 4));
        var esm = Add<EnemySoundManager>(enemy, ("enemy", enemy), ("listener", listener));
        Activate(enemy);
        Step(10, .1f);
        Assert.Empty(CriAtomExPlayer.Playbacks);
        Step(1, .1f);
        CriAtomExPlayback step = Assert.Single(Cue("EnemyCue", 0));
        Assert.Equal(new Vector3(3, 0, 4), step.SourcePosition.Value);
        Assert.Equal(new Vector3(1, 2, 3), step.ListenerPosition.Value);
        enemy.transform.position = new Vector3(5, 0, 4);
        head.transform.position = new Vector3(1, 1, -2);
        Step(10, .1f);
        step = Cue("EnemyCue", 0)[1];
        Assert.Equal(new Vector3(5, 0, 4), step.SourcePosition.Value);
        Assert.Equal(new Vector3(1, 1, -2), step.ListenerPosition.Value);
        esm.SndEnemyScream(); esm.SndFallIntoTrap(); esm.SndFallDown(); esm.SndGrowl(); esm.SndAnger(); esm.SndCapture();
        Assert.Equal(new[] { 0, 0, 20, 10, 11, 21, 22, 23 }, Cues("EnemyCue"));
    }

    [Fact]
    public void ItemSound_PlaysItemCues()
    {
        GameObject sound = MakeSoundManager();
        var ism = Add<ItemSoundManager>(sound);
        Activate(sound);
        Step();
        ism.ItemSndCoinFalling(); ism.SoundSwitchOn(); ism.SndPuzzleClear(); ism.GetItem();
        Assert.Equal(new[] { 0, 1, 3, 12 }, Cues("ItemCue"));
    }

    [Fact]
    public void SoundClassManager_LoadsStartsStopsAndUnloadsCueSheets()
    {
        GameObject sound = MakeSoundManager();
        var sheets = sound.GetComponent<AcbAssetsManager>();
        var refs = new[] { sheets.playerCueReference, sheets.enemyCueReference, sheets.itemCueReference, sheets.systemCueReference };
        Assert.All(refs, r => Assert.False(r.AcbAsset.Loaded));
        Activate(sound);
        Assert.All(refs, r => Assert.True(r.AcbAsset.Loaded));
        var player = new CriAtomExPlayer();
        SoundClassManager.ExPlayerStart(player, sheets.enemyCueReference, 7);
        CriAtomExPlayback p = Assert.Single(CriAtomExPlayer.Playbacks);
        Assert.Equal(("EnemyCue", 7, true), (p.Sheet, p.CueId, p.IsPlaying));
        SoundClassManager.ExPlayerStop(player);
        Assert.False(p.IsPlaying);
        Object.Destroy(sound);
        Step();
        Assert.All(refs, r => Assert.False(r.AcbAsset.Loaded));
        SoundClassManager.ExPlayerStart(player, sheets.enemyCueReference, 7);
        Assert.Single(CriAtomExPlayer.Playbacks);
        Assert.NotEmpty(EngineHost.Errors);
    }

    static TextMeshProUGUI Dropdowns(int without, int with)
    {
        GameObject ui = Make("Panel"), a = Make("Dropdown"), b = Make("Dropdown (Placeholder)");
        var text = Add<TextMeshProUGUI>(ui);
        Add<DropdownSample>(ui, ("text", text), ("dropdownWithoutPlaceholder", Add<TMP_Dropdown>(a, ("value", without))),
            ("dropdownWithPlaceholder", Add<TMP_Dropdown>(b, ("value", with))));
        Activate(ui, a, b);
        Step();
        ui.GetComponent<DropdownSample>().OnButtonClick();
        return text;
    }

    [Fact]
    public void DropdownSample_ButtonShowsBothValues()
    {
        Assert.Equal("Selected values:\n2 - 1", Dropdowns(2, 1).text);
    }

    [Fact]
    public void DropdownSample_ErrorOnlyWhenPlaceholderHasNoPick()
    {
        Assert.Equal("Selected values:\n3 - 0", Dropdowns(3, 0).text);
        Assert.Equal("Error: Please make a selection", Dropdowns(0, -1).text);
    }

    [Fact]
    public void TextMeshProBackground_TintedBackgroundSizedToTextPlusPadding()
    {
        GameObject canvas = Make("Canvas"), label = Make("Label", new Vector3(5, 7, 0), parent: canvas.transform);
        Add<TextMeshProBackground>(label, ("PaddingTop", 10f), ("PaddingBottom", 4f), ("PaddingLeft", 6f), ("PaddingRight", 2f),
            ("backgroundColor", new Color(1, 0, 0, .25f)));
        var text = label.GetComponent<TextMeshProUGUI>();
        text.text = "Hello";
        Activate(label, canvas);
        Step();
        var back = (RectTransform)canvas.transform.GetChild(0);
        Assert.Equal(label.transform, canvas.transform.GetChild(1));
        Image image = back.GetComponent<Image>();
        Assert.Equal("Background", back.name);
        Assert.Equal(new Color(1, 0, 0, .25f), image.color);
        Assert.False(image.raycastTarget);
        Assert.Equal(new Vector3(3, 10, 0), back.localPosition);
        foreach (string s in new[] { "Hello", "Hello\nwide world" })
        {
            text.text = s;
            Step();
            Vector2 size = text.textBounds.size;
            Assert.Equal(new Vector2(size.x + 8, size.y + 14), back.sizeDelta);
        }
        label.SetActive(false);
        Assert.False(back.gameObject.activeSelf);
    }

    [Fact]
    public void RestartGame_ReloadsActiveScene()
    {
        int built = 0;
        EngineHost.RegisterScene("Stage", () => { built++; GameObject go = Make("Level"); Add<RestartGame>(go); Activate(go); });
        SceneManager.LoadScene("Stage");
        Step();
        RestartGame first = Object.FindObjectOfType<RestartGame>();
        first.RestartScene();
        Step();
        Assert.Equal(2, built);
        Assert.True(first == null);
        Assert.NotNull(Object.FindObjectOfType<RestartGame>());
        Assert.Equal("Stage", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void SceChange_AnyKeyLoadsNamedScene()
    {
        int built = 0;
        EngineHost.RegisterScene("Title", () => built++);
        GameObject go = Make("Changer");
        Add<SceChangeFor0323OC>(go, ("sceneName", "Title"));
        Activate(go);
        Step(3);
        Assert.Equal(0, built);
        EngineHost.Hold(KeyCode.Q);
        Step();
        Assert.Equal(1, built);
        Assert.Equal("Title", SceneManager.GetActiveScene().name);
        Assert.True(go == null);
    }
}
