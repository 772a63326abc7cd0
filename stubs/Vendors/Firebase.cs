// Stand-in for the Firebase SDK: Firebase.Analytics.FirebaseAnalytics (nothing is sent; each screen set is
// recorded in FirebaseAnalytics.Screens for tests to read) and Firebase.DynamicLinks (DynamicLinkComponents
// and AndroidParameters hold the values they are given).
using System;
using System.Collections.Generic;

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public static readonly List<(string screenName, string screenClass)> Screens = new List<(string, string)>();

        public static void SetCurrentScreen(string screenName, string screenClass) => Screens.Add((screenName, screenClass));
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
