// Stand-in for the video player plug-in (a renderer: not rebuilt). A player reads the file it is
// given, takes its duration from the MP4 mvhd box and keeps a play position that moves with real
// time; nothing is decoded or shown.
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using UnityEngine;

namespace RenderHeads.Media.AVProVideo
{
    public class MediaPlayer : MonoBehaviour
    {
        public enum FileLocation { AbsolutePathOrURL }

        public bool m_AutoOpen = true;
        public string m_VideoPath;
        private MediaPlayback playback = new MediaPlayback();
        private static readonly HttpClient http = new HttpClient();

        public MediaPlayback Info { get { return playback; } }
        public MediaPlayback Control { get { return playback; } }

        public bool OpenVideoFromFile(FileLocation location, string path, bool autoPlay)
        {
            m_VideoPath = path;
            playback = new MediaPlayback();
            try
            {
                byte[] file = path.StartsWith("http") ? http.GetByteArrayAsync(path).Result : File.ReadAllBytes(path);
                playback.durationMs = MediaPlayback.ReadDurationMs(file, 0, file.Length);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError("Failed to open " + path + ": " + e.GetBaseException().Message);
                return false;
            }
            if (autoPlay) playback.Play();
            return true;
        }

        internal override Component Clone()
        {
            MediaPlayer copy = (MediaPlayer)base.Clone();
            copy.playback = new MediaPlayback();
            return copy;
        }
    }

    /// <summary>The player's Info and Control in one.</summary>
    public class MediaPlayback
    {
        internal float durationMs;
        private float startMs;
        private readonly Stopwatch playing = new Stopwatch();

        public float GetDurationMs() { return durationMs; }
        public bool IsPlaying() { return playing.IsRunning; }
        public float GetCurrentTimeMs() { return Math.Min(startMs + (float)playing.Elapsed.TotalMilliseconds, durationMs); }
        public void Play() { if (durationMs > 0) playing.Start(); }
        public void Pause() { startMs = GetCurrentTimeMs(); playing.Reset(); }
        public void Stop() { Pause(); }
        /// <summary>
        /// These are fixed values: the player never reports buffering, and once a duration is known
        /// the whole clip counts as buffered. The plug-in instead reports progress as data arrives.
        /// </summary>
        public bool IsBuffering() { return false; }
        public float GetBufferingProgress() { return durationMs > 0 ? 1 : 0; }
        public int GetBufferedTimeRangeCount() { return durationMs > 0 ? 1 : 0; }

        public void Seek(float timeMs)
        {
            startMs = Math.Clamp(timeMs, 0, durationMs);
            if (playing.IsRunning) playing.Restart();
        }

        public bool GetBufferedTimeRange(int index, ref float startTimeMs, ref float endTimeMs)
        {
            startTimeMs = 0;
            endTimeMs = durationMs;
            return index < GetBufferedTimeRangeCount();
        }

        /// <summary>Walks the boxes from start to end, into moov, to the mvhd box's duration.</summary>
        internal static float ReadDurationMs(byte[] b, int start, int end)
        {
            while (start + 8 <= end)
            {
                int size = (int)Big(b, start, 4);
                string type = System.Text.Encoding.ASCII.GetString(b, start + 4, 4);
                if (size < 8 || start + size > end) break;
                if (type == "moov") return ReadDurationMs(b, start + 8, start + size);
                if (type == "mvhd")
                {
                    bool v1 = b[start + 8] == 1;
                    int at = start + (v1 ? 28 : 20);
                    return 1000f * Big(b, at + 4, v1 ? 8 : 4) / Big(b, at, 4);
                }
                start += size;
            }
            return 0;
        }

        private static long Big(byte[] b, int at, int count)
        {
            long v = 0;
            for (int i = 0; i < count; i++) v = (v << 8) | b[at + i];
            return v;
        }
    }

    public class DisplayUGUI : MonoBehaviour
    {
        public MediaPlayer _mediaPlayer;
    }
}
