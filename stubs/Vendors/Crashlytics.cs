// Stand-in for Fabric Crashlytics (Fabric.Crashlytics.Crashlytics): nothing is sent.

namespace Fabric.Crashlytics
{
    public static class Crashlytics
    {
        public static void Log(string message) { }
    }
}
