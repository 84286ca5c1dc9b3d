// Stand-in for the outside analytics library (GoogleAnalytics.Core): nothing is sent over the
// network; each hit a tracker is given is kept in TrackerManager.Hits so a caller can read it.
using System;
using System.Collections.Generic;

namespace GoogleAnalytics.Core
{
    public struct Dimensions
    {
        public Dimensions(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }
        public int Height { get; }
    }

    public class PlatformInfoProvider
    {
        private Dimensions screenResolution;

        public event EventHandler ScreenResolutionChanged;

        public string AnonymousClientId { get; set; }
        public string UserAgent { get; set; }
        public string UserLanguage { get; set; }

        public Dimensions ScreenResolution
        {
            get { return screenResolution; }
            set
            {
                var changed = !screenResolution.Equals(value);
                screenResolution = value;
                if (changed) ScreenResolutionChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>One hit as the tracker would send it, with the tracker and platform values of that moment.</summary>
    public class Hit
    {
        public string HitType { get; set; }
        public string TrackingId { get; set; }
        public string ClientId { get; set; }
        public string UserId { get; set; }
        public string AppName { get; set; }
        public string AppId { get; set; }
        public string AppVersion { get; set; }
        public string UserAgent { get; set; }
        public string UserLanguage { get; set; }
        public Dimensions? ScreenResolution { get; set; }
        public string Category { get; set; }
        public string Action { get; set; }
        public string Label { get; set; }
        public long Value { get; set; }
        public string Description { get; set; }
        public bool IsFatal { get; set; }
        public string ScreenName { get; set; }
    }

    public class TrackerManager
    {
        /// <summary>Every hit sent through any manager, oldest first (the stand-in's "server").</summary>
        public static readonly List<Hit> Hits = new List<Hit>();

        private readonly Dictionary<string, Tracker> trackers = new Dictionary<string, Tracker>();

        public TrackerManager(PlatformInfoProvider platformInfoProvider)
        {
            PlatformInfoProvider = platformInfoProvider;
        }

        public PlatformInfoProvider PlatformInfoProvider { get; }

        public Tracker GetTracker(string propertyId)
        {
            Tracker tracker;
            if (!trackers.TryGetValue(propertyId, out tracker))
                trackers[propertyId] = tracker = new Tracker(propertyId, this);
            return tracker;
        }

        public void CloseTracker(Tracker tracker)
        {
            trackers.Remove(tracker.TrackingId);
        }

        /// <summary>
        /// Fills in the hit from the tracker and the platform provider as they stand at the moment
        /// of sending, then adds it to Hits straight away, so a caller can read it as soon as the
        /// call returns; the real library sends hits over the network instead. With no provider,
        /// the client id, user agent, language and resolution are left null.
        /// </summary>
        internal void Send(Tracker tracker, Hit hit)
        {
            var p = PlatformInfoProvider;
            hit.TrackingId = tracker.TrackingId;
            hit.UserId = tracker.UserId;
            hit.AppName = tracker.AppName;
            hit.AppId = tracker.AppId;
            hit.AppVersion = tracker.AppVersion;
            hit.ClientId = p?.AnonymousClientId;
            hit.UserAgent = p?.UserAgent;
            hit.UserLanguage = p?.UserLanguage;
            hit.ScreenResolution = p?.ScreenResolution;
            lock (Hits) Hits.Add(hit);
        }
    }

    public class Tracker
    {
        private readonly TrackerManager manager;

        internal Tracker(string trackingId, TrackerManager manager)
        {
            TrackingId = trackingId;
            this.manager = manager;
        }

        public string TrackingId { get; }
        public string AppName { get; set; }
        public string AppId { get; set; }
        public string AppVersion { get; set; }
        public string UserId { get; set; }

        public void SendEvent(string category, string action, string label, long value)
        {
            manager.Send(this, new Hit { HitType = "event", Category = category, Action = action, Label = label, Value = value });
        }

        public void SendException(string description, bool isFatal)
        {
            manager.Send(this, new Hit { HitType = "exception", Description = description, IsFatal = isFatal });
        }

        public void SendView(string screenName)
        {
            manager.Send(this, new Hit { HitType = "screenview", ScreenName = screenName });
        }
    }
}
