// The prefabs the game loads from Resources, built as the scenes are and registered under their paths.
namespace Host
{
    public static class Prefabs
    {
        public static void RegisterAll()
        {
        }
    }
}
