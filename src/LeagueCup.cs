/*
 * Shows a league by tinting the cup sprite according to league id and setting an F-number label.
 * It also sets either a rankings button caption or the league's min–max range from the league
 * manager. Setting LeagueId redraws everything, and when checkUserLeague is set, Start loads the
 * user's current league.
 */
using UnityEngine;
using common.model;

public class LeagueCup : MonoBehaviour {

    public static Color GOLD = new Color(1.0f, 0.88235295f, 0.21176471f);
    public static Color SILVER = new Color(0.85882354f, 0.85882354f, 0.85882354f);
    public static Color BRONZE = new Color(0.8392157f, 0.5529412f, 0.4f);
    public static Color BLUE = new Color(0.40784314f, 0.7411765f, 0.73333335f);
    public static Color PURPLE = new Color(0.6509804f, 0.3019608f, 1.0f);
    public static Color CLEAR = new Color(1.0f, 1.0f, 1.0f, 0.1f);
    private int leagueId = 0;
	public bool isButton;
	public UISprite cup;
	public UILabel leagueLabel;
	public UISprite button;
	public UILabel levelsLabel;
    public bool checkUserLeague = false;
    public int LeagueId
	{
		get
		{
            return this.leagueId;
		}
		set
		{
            this.SetGraphics(value);
		}
	}

    private void Start()
    {
        if (this.checkUserLeague)
            this.LeagueId = MUser.getInstance().League;
    }

    /// <summary>
    /// Id -1 gives a faint clear cup and an empty label. Ids 0 to 4 map to gold through purple, and
    /// any other id keeps the previous cup color.
    /// </summary>
    private void SetGraphics(int initLeagueId)
    {
        switch (initLeagueId)
        {
            case -1:
                this.cup.color = LeagueCup.CLEAR;
                break;
            case 0:
                this.cup.color = LeagueCup.GOLD;
                break;
            case 1:
                this.cup.color = LeagueCup.SILVER;
                break;
            case 2:
                this.cup.color = LeagueCup.BRONZE;
                break;
            case 3:
                this.cup.color = LeagueCup.BLUE;
                break;
            case 4:
                this.cup.color = LeagueCup.PURPLE;
                break;
            default:
                break;
        }

        if (this.isButton)
        {
            this.button.spriteName = "btn-rank";
            this.levelsLabel.text = Translate.l("rankings");
        }
        else if (MLeagueManager.getInstance().Leagues != null && initLeagueId >= 0 && initLeagueId < MLeagueManager.getInstance().Leagues.Count)
        {
            this.levelsLabel.text = string.Concat(new object[]
						{
						MLeagueManager.getInstance().Leagues[initLeagueId].min,
						" - ",
						MLeagueManager.getInstance().Leagues[initLeagueId].max
						});
        }
        // Labels are one-based: league 0 shows "F1" and league 2 shows "F3".
        this.leagueLabel.text = ((initLeagueId == -1) ? string.Empty : ("F" + (initLeagueId + 1)));
        this.leagueId = initLeagueId;
    }

}
