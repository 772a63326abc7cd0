public enum GAMEMODE
{
    ENDLESS = 0,
    WC,
    CRAZY,
    ZOMBIE,
    EPL,
    INF,
    NEWENDLESS
}
