/// <summary>
/// Game modes numbered from zero; INF takes ENDLESS's value 0, so the two compare equal.
/// </summary>
public enum GAMEMODE
{
    ENDLESS = 0,
    WC,
    CRAZY,
    ZOMBIE,
    EPL,
    NEWENDLESS,
    INF = ENDLESS
}
