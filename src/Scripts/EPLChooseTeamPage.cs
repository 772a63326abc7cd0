/// <summary>
/// The two pages of the EPL choose screen: ball and field.
/// </summary>
public enum EPLChooseTeamPage
{
    ball,
    field
}
