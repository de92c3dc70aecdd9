// Stand-in for the Google Mobile Ads plugin (GoogleMobileAds.Api), an ad service that is not rebuilt: a request keeps
// what it is given, an interstitial always loads, and showing it writes a line and closes it.
namespace GoogleMobileAds.Api
{
    public enum Gender { Unknown, Male, Female }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message;
    }

    public class AdRequest
    {
        public const string TestDeviceSimulator = "SIMULATOR";
        public readonly List<string> TestDevices = new List<string>();
        public readonly List<string> Keywords = new List<string>();
        public readonly Dictionary<string, string> Extras = new Dictionary<string, string>();
        public Gender? Gender;
        public DateTime? Birthday;
        public bool? ChildDirectedTreatment;

        public class Builder
        {
            readonly AdRequest request = new AdRequest();
            public Builder AddTestDevice(string deviceId) { request.TestDevices.Add(deviceId); return this; }
            public Builder AddKeyword(string keyword) { request.Keywords.Add(keyword); return this; }
            public Builder SetGender(Gender gender) { request.Gender = gender; return this; }
            public Builder SetBirthday(DateTime birthday) { request.Birthday = birthday; return this; }
            public Builder TagForChildDirectedTreatment(bool tag) { request.ChildDirectedTreatment = tag; return this; }
            public Builder AddExtra(string key, string value) { request.Extras[key] = value; return this; }
            public AdRequest Build() => request;
        }
    }

    public class InterstitialAd
    {
        public event EventHandler<EventArgs> OnAdLoaded, OnAdClosed;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        bool loaded;

        /// <summary>
        /// The ad unit id is ignored; the real plugin uses it to pick which ad to request.
        /// </summary>
        public InterstitialAd(string adUnitId) { }

        public void LoadAd(AdRequest request)
        {
            loaded = true;
            // OnAdLoaded fires before LoadAd returns; the real plugin loads over the network and
            // raises it later.
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public bool IsLoaded() => loaded;

        public void Show()
        {
            Console.WriteLine("Interstitial ad shown");
            loaded = false;
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
