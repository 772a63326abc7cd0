/// <summary>
/// Five game modes by name: WorldCup, CrazyCup, Endless, Zombie and EPL.
/// </summary>
public enum Mode
{
    WorldCup,
    CrazyCup,
    Endless,
    Zombie,
    EPL
}
