// Stand-in for the Firebase SDK: Firebase.Analytics.FirebaseAnalytics (nothing is sent) and
// Firebase.DynamicLinks (DynamicLinkComponents and AndroidParameters hold the values they are given).
using System;

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public static void SetCurrentScreen(string screenName, string screenClass) { }
    }
}

namespace Firebase.DynamicLinks
{
    public class DynamicLinkComponents
    {
        public DynamicLinkComponents(Uri link, string dynamicLinkDomain)
        {
            Link = link;
            DynamicLinkDomain = dynamicLinkDomain;
        }

        public Uri Link { get; }
        public string DynamicLinkDomain { get; }
        public AndroidParameters AndroidParameters { get; set; }
    }

    public class AndroidParameters
    {
        public AndroidParameters(string packageName) { PackageName = packageName; }

        public string PackageName { get; }
    }
}
