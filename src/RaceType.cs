/// <summary>
/// Race types as MUser.CurrentRaceType holds them: 0 is a quick race, 1 a duel.
/// </summary>
public static class RaceType
{
	public const int TYPE_AGONISTIC = 1;
}
