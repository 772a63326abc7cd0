// Stand-in for Fabric Crashlytics (Fabric.Crashlytics.Crashlytics): nothing is sent; each log line is
// recorded in Crashlytics.Logged for tests to read.
using System.Collections.Generic;

namespace Fabric.Crashlytics
{
    public static class Crashlytics
    {
        public static readonly List<string> Logged = new List<string>();

        public static void Log(string message) => Logged.Add(message);
    }
}
