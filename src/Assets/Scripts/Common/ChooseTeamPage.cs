/// <summary>
/// Three pages the team choice screen can show: team, ball and field.
/// </summary>
public enum ChooseTeamPage
{
    team,
    ball,
    field
}
