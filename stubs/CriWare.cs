// Stand-in for CRI ADX (CriWare, CriWare.Assets): no sound device, so each playback is recorded and printed.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CriWare
{
    public class CriAtomExAcb
    {
        internal CriAtomExAcb(string name) { Name = name; }
        public string Name { get; }
    }

    /// <summary>One recorded Start: sheet, cue, AISAC values and 3D positions at that moment.</summary>
    public class CriAtomExPlayback
    {
        public string Sheet { get; internal set; }
        public int CueId { get; internal set; }
        public Dictionary<string, float> Aisac { get; internal set; }
        public Vector3? SourcePosition { get; internal set; }
        public Vector3? ListenerPosition { get; internal set; }
        public bool IsPlaying { get; internal set; } = true;
        internal CriAtomExPlayer player;
    }

    public class CriAtomExPlayer
    {
        /// <summary>Every playback started since the host's last Reset.</summary>
        public static readonly List<CriAtomExPlayback> Playbacks = new List<CriAtomExPlayback>();
        readonly Dictionary<string, float> aisac = new Dictionary<string, float>();
        CriAtomExAcb acb;
        int cueId;
        CriAtomEx3dSource source;
        CriAtomEx3dListener listener;

        internal static void Reset()
        {
            Playbacks.Clear();
            CriAtomExAsr.BinauralizerEnabled = false;
        }

        public void SetCue(CriAtomExAcb acb, int cueId)
        {
            this.acb = acb;
            this.cueId = cueId;
        }
        public void Set3dSource(CriAtomEx3dSource source) => this.source = source;
        public void Set3dListener(CriAtomEx3dListener listener) => this.listener = listener;
        public void SetAisacControl(string controlName, float value) => aisac[controlName] = value;

        public CriAtomExPlayback Start()
        {
            if (acb == null)
            {
                Debug.LogError("[CRIWARE] E: no cue sheet is loaded for this player");
                return null;
            }
            var playback = new CriAtomExPlayback
            {
                Sheet = acb.Name, CueId = cueId, Aisac = new Dictionary<string, float>(aisac),
                SourcePosition = source?.position, ListenerPosition = listener?.position, player = this,
            };
            Playbacks.Add(playback);
            Debug.Log("[CRI] play " + playback.Sheet + " cue " + cueId +
                string.Concat(aisac.Select(a => " " + a.Key + "=" + a.Value.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture))) +
                (source != null ? " at " + source.position : "") + (listener != null ? " heard at " + listener.position : ""));
            return playback;
        }

        public void Stop()
        {
            // Stop here only marks this player's recorded playbacks as not playing, and Dispose
            // does no more, whereas CRI's player stops its output and its Dispose frees the native
            // handle.
            foreach (CriAtomExPlayback p in Playbacks.Where(p => p.player == this)) p.IsPlaying = false;
        }
        public void Dispose() => Stop();
    }

    public class CriAtomEx3dSource
    {
        Vector3 pending;
        internal Vector3 position;
        public void SetPosition(float x, float y, float z) => pending = new Vector3(x, y, z);
        public void Update() => position = pending;
    }

    public class CriAtomEx3dListener
    {
        Vector3 pending;
        internal Vector3 position;
        public void SetPosition(float x, float y, float z) => pending = new Vector3(x, y, z);
        public void Update() => position = pending;
    }

    public static class CriAtomExAsr
    {
        public static bool BinauralizerEnabled { get; internal set; }
        public static void EnableBinauralizer(bool enabled) => BinauralizerEnabled = enabled;
    }
}

namespace CriWare.Assets
{
    /// <summary>A named cue sheet; Handle stays null until it is loaded.</summary>
    public class CriAtomAcbAsset
    {
        public CriAtomAcbAsset(string name) { this.name = name; }
        public string name { get; }
        public CriAtomExAcb Handle { get; private set; }
        public bool Loaded => Handle != null;
        /// <summary>
        /// LoadImmediate here reads no data and only makes a named handle, kept until Unload,
        /// unlike CRI's asset, which loads the cue sheet's data.
        /// </summary>
        public void LoadImmediate() => Handle = Handle ?? new CriAtomExAcb(name);
        public void Unload() => Handle = null;
    }

    [System.Serializable]
    public struct CriAtomCueReference
    {
        public CriAtomCueReference(CriAtomAcbAsset acbAsset, int cueId) { AcbAsset = acbAsset; CueId = cueId; }
        public CriAtomAcbAsset AcbAsset;
        public int CueId;
    }
}
