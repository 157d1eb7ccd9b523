// Stand-in for InTheHand.Forms' MediaElement (not served here): a view that keeps its source, play state and position (advancing while playing).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Xamarin.Forms;

namespace InTheHand.Forms
{
    public enum MediaElementState
    {
        Closed,
        Paused,
        Playing,
        Stopped
    }

    public class MediaElement : View
    {
        /// <summary>
        /// Nothing is decoded or played: Position is only this clock, running while Playing and
        /// never stopping at the media's end, unlike the library's MediaElement, which plays the
        /// source.
        /// </summary>
        readonly Stopwatch clock = new Stopwatch();
        TimeSpan start;
        Uri source;

        public bool AutoPlay { get; set; }
        public bool KeepScreenOn { get; set; }
        public bool ShowsPlaybackControls { get; set; }
        public IDictionary<string, string> HttpHeaders { get; } = new Dictionary<string, string>();
        public MediaElementState CurrentState { get; private set; } = MediaElementState.Closed;

        public Uri Source
        {
            get { return source; }
            set
            {
                source = value;
                Stop();
                if (source == null)
                    CurrentState = MediaElementState.Closed;
                else if (AutoPlay)
                    Play();
            }
        }

        public TimeSpan Position
        {
            get { return start + clock.Elapsed; }
            set
            {
                start = value;
                clock.Reset();
                if (CurrentState == MediaElementState.Playing)
                    clock.Start();
            }
        }

        public void Play()
        {
            if (source == null)
                return;
            clock.Start();
            CurrentState = MediaElementState.Playing;
        }

        public void Pause()
        {
            clock.Stop();
            CurrentState = MediaElementState.Paused;
        }

        public void Stop()
        {
            Position = TimeSpan.Zero;
            clock.Stop();
            CurrentState = MediaElementState.Stopped;
        }
    }
}
