/// <summary>
/// The five modes a tutorial can lead on to; Preloader.tutorialMode holds the one chosen.
/// </summary>
public enum TutorialMode
{
    ENDLESS,
    ZOMBIE,
    WC,
    CC,
    EPL
}
