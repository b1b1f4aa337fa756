/*
 * Fills one row of a rankings list: a normal row shows name, rank with a trailing dot and points,
 * tints the highlighter gold, silver or bronze for ranks 1 to 3 and hides it otherwise, while a
 * separator row shows only "..." on a faded background with the other parts hidden.
 */
using UnityEngine;

public class RankingsLine : MonoBehaviour {
	public static Color GOLD = new Color(1f,0.88235295f,0.21176471f);
	public static Color SILVER = new Color(0.85882354f,0.85882354f,0.85882354f);
	public static Color BRONZE = new Color(0.8392157f,0.5529412f,0.4f);
	public int position;
	public UISprite positionHighlighter;
	public UISprite userHighlighter;
	public UISprite background;
	public UISprite pointsBackground;
	public UILabel usernameLabel;
	public UILabel rankLabel;
	public UILabel pointsLabel;
	
	public void Init(int position, string username , int points, bool selected, bool separator = false){
		if (!separator) {
			usernameLabel.text = username;
			rankLabel.text = position.ToString () + ".";
			pointsLabel.text = points.ToString () + " pt";
			
			switch (position) {
			case 1:
				positionHighlighter.color = GOLD;
				break;
			case 2:
				positionHighlighter.color = SILVER;
				break;
			case 3:
				positionHighlighter.color = BRONZE;
				break;
			default:
				positionHighlighter.gameObject.SetActive (false);
				this.rankLabel.color = Color.white;
				this.rankLabel.effectStyle = UILabel.Effect.None;
				break;
			}
			
			// The user highlight is only switched on here; unselected rows keep the prefab's
			// state.
			if (selected) {
				userHighlighter.gameObject.SetActive (true);
			}
		} 
		else {
			usernameLabel.text = "...";
			// White at 20% alpha marks the separator row.
			background.color = new Color(1,1,1,0.2F);
			positionHighlighter.gameObject.SetActive (false);
			pointsBackground.gameObject.SetActive (false);
			rankLabel.gameObject.SetActive (false);
			pointsLabel.gameObject.SetActive (false);
		}
	}
}
