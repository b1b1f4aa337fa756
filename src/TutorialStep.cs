/// <summary>
/// Tutorial slots kept by CurrentUserParameters.getTutorialStatus/setTutorialStatus. Slot 0 is the
/// talent scout, 2 the training room and 3 the rankings; those callers pass the plain numbers.
/// </summary>
public static class TutorialStep
{
	public const int ClickGarageButton = 1;
}

/// <summary>
/// Values of a tutorial slot: 0 means not shown yet.
/// </summary>
public static class TutorialStatus
{
	public const int Completed = 1;
}
