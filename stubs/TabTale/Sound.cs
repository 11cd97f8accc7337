// Stand-in for the publisher framework's SoundManager: sounds are played by name on a layer (Main
// for effects, Music) and kept as playing (loops until stopped, one-shots for a clip's length of
// game time); layers mute and unmute, starting from the stored "soundMute/<layer>" flags. No audio
// is rendered.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TabTale
{
    public enum SoundLayer { Main, Music }

    public class SoundManager
    {
        /// <summary>How long a one-shot sound counts as playing, in game seconds (no clips are loaded).</summary>
        public const float OneShotLength = 1f;

        class Playing { public string name; public SoundLayer layer; public bool loop; public float until; }

        readonly List<Playing> playing = new List<Playing>();
        readonly HashSet<SoundLayer> muted = new HashSet<SoundLayer>();

        public SoundManager()
        {
            foreach (SoundLayer layer in System.Enum.GetValues(typeof(SoundLayer)))
            {
                if (PlayerPrefs.GetInt("soundMute/" + layer) == 1)
                {
                    muted.Add(layer);
                }
            }
        }

        List<Playing> Current
        {
            get { playing.RemoveAll(p => !p.loop && Time.time >= p.until); return playing; }
        }

        /// <summary>Starts the sound on the layer; the same sound already playing there starts over.</summary>
        public void PlaySound(string name, SoundLayer layer = SoundLayer.Main, bool loop = false)
        {
            StopSound(name, layer);
            playing.Add(new Playing { name = name, layer = layer, loop = loop, until = Time.time + OneShotLength });
        }

        /// <summary>Plays one of the sounds, picked at random.</summary>
        public void PlaySound(List<string> names, SoundLayer layer, bool loop)
        {
            if (names != null && names.Count > 0)
            {
                PlaySound(names[Random.Range(0, names.Count)], layer, loop);
            }
        }

        public void StopSound(string name, SoundLayer layer)
        {
            playing.RemoveAll(p => p.name == name && p.layer == layer);
        }

        public void StopSound(List<string> names, SoundLayer layer)
        {
            playing.RemoveAll(p => names.Contains(p.name) && p.layer == layer);
        }

        public void StopSoundLayer(SoundLayer layer)
        {
            playing.RemoveAll(p => p.layer == layer);
        }

        public bool IsClipPlaying(string name, SoundLayer layer)
        {
            return Current.Any(p => p.name == name && p.layer == layer);
        }

        public void MuteSoundLayer(SoundLayer layer) { muted.Add(layer); }

        public void UnMuteSoundLayer(SoundLayer layer) { muted.Remove(layer); }

        public bool IsLayerMuted(SoundLayer layer) { return muted.Contains(layer); }
    }
}
