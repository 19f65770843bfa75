// Stand-ins for the outside C# plug-ins the app calls (OneSignal, Share, Analytics, Geolocator,
// Connectivity), which NuGet does not serve here. Each Current is the device side, set by the
// stand-in phone as a phone head's platform code would be.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Com.OneSignal.Abstractions;
using Plugin.Geolocator.Abstractions;
using Plugin.Share.Abstractions;

namespace Com.OneSignal.Abstractions
{
    public enum OSInFocusDisplayOption { None, InAppAlert, Notification }

    public class OSNotificationPayload
    {
        public string title { get; set; }
        public string body { get; set; }
        public string launchURL { get; set; }
        public Dictionary<string, object> additionalData { get; set; }
    }

    public class OSNotification
    {
        public OSNotificationPayload payload { get; set; }
    }

    public class OSNotificationOpenedResult
    {
        public OSNotification notification { get; set; }
    }
}

namespace Com.OneSignal
{
    /// <summary>Keeps the handlers the app registers and the tags it sends; the phone delivers pushes to them.</summary>
    public class OneSignal
    {
        public static OneSignal Current { get; } = new OneSignal();

        public string AppId { get; private set; }
        public OSInFocusDisplayOption InFocusDisplayOption { get; private set; }
        public bool Initialized { get; private set; }
        public Action<OSNotification> NotificationReceived { get; private set; }
        public Action<OSNotificationOpenedResult> NotificationOpened { get; private set; }
        public Dictionary<string, string> Tags { get; } = new Dictionary<string, string>();

        public OneSignal StartInit(string appId)
        {
            AppId = appId;
            return this;
        }

        public OneSignal HandleNotificationReceived(Action<OSNotification> handler)
        {
            NotificationReceived = handler;
            return this;
        }

        public OneSignal HandleNotificationOpened(Action<OSNotificationOpenedResult> handler)
        {
            NotificationOpened = handler;
            return this;
        }

        public OneSignal InFocusDisplaying(OSInFocusDisplayOption option)
        {
            InFocusDisplayOption = option;
            return this;
        }

        /// <summary>
        /// Only marks the stub as initialised, while the real SDK registers the device with the
        /// OneSignal service at this point.
        /// </summary>
        public void EndInit()
        {
            Initialized = true;
        }

        /// <summary>
        /// Tags are kept in this dictionary only, while the real SDK sends them to the OneSignal
        /// service.
        /// </summary>
        public void SendTag(string key, string value)
        {
            Tags[key] = value;
        }
    }
}

namespace Plugin.Share.Abstractions
{
    public class ShareMessage
    {
        public string Title { get; set; }
        public string Text { get; set; }
        public string Url { get; set; }
    }

    public class ShareOptions
    {
        public string ChooserTitle { get; set; }
    }

    public interface IShare
    {
        Task<bool> Share(ShareMessage message, ShareOptions options = null);
    }
}

namespace Plugin.Share
{
    public static class CrossShare
    {
        public static IShare Current { get; set; }
    }
}

namespace Plugin.Analytics
{
    public interface IAnalytics
    {
        void TrackScreen(string screenName);
    }

    public static class CrossAnalytics
    {
        public static IAnalytics Current { get; set; }
    }
}

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public interface IGeolocator
    {
        double DesiredAccuracy { get; set; }
        Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false);
    }
}

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        public static IGeolocator Current { get; set; }
    }
}

namespace Plugin.Connectivity.Abstractions
{
    public interface IConnectivity
    {
        bool IsConnected { get; }
    }
}

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static Plugin.Connectivity.Abstractions.IConnectivity Current { get; set; }
    }
}
