// Stand-in for Amazon GameCircle's leaderboards client: the score events (GameCircle is off, so no score is submitted and they never fire).
using System;

public class AGSLeaderboardsClient
{
#pragma warning disable 0067
    public static event Action<string> SubmitScoreSucceededEvent;
    public static event Action<string, string> SubmitScoreFailedEvent;
#pragma warning restore 0067
}
