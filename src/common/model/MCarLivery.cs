using UnityEngine;

namespace common.model
{
	/* Il modello che rappresenta una livrea */
	public class MCarLivery
	{
		public static string[] colorValues = { "ffffff", "000000", "ff2800", "fcd112", "035096", "d7eee4", "ff8c00", "ccff00",
								"bc290d", "fdea47", "617513", "d1a65b", "253e61", "7C7C7C" };
		
		public int id = -1;
		public string name;
		public int model = -1;
		public int texture = -1;
		public int leagueLimit = -1;
		private int[] _palette = new int[0];
		public int price;
		public bool owned = true;
		
		// Color indexes are always referred to the corresponding color's array
		public int selectedColorIndex = -1;
		
		public MCarLivery()
		{
		}
		
		public MCarLivery (int initId, string initName, int initHull, int initTexture, int initLeague, int[] initColors, int initPrice, bool initOwned)
		{
			id = initId;
			name = initName;
			model = initHull;
			texture = initTexture;
			leagueLimit = initLeague;
			palette = initColors;
			price = initPrice;
			owned = initOwned;
		}

		public int[] palette {
			get {
				return _palette;
			}
			// Null is stored as an empty array so Length checks below never hit null.
			set {
				if (value == null)
					_palette = new int[0];
				else
					_palette = value;
			}
		}

		/// <summary>
		/// Stores the position of the last palette entry equal to the given value, or -1 when none
		/// match.
		/// </summary>
		public int selectedColor {
			set {
				int index = -1;
				for (int i = 0; i < palette.Length; i++) {
					if (palette[i] == value)
						index = i;
				}
				this.selectedColorIndex = index;
			}
		}

		public int GetSelectedColorIndex()
		{
			int NULL_VALUE = -1;
			
			// No color selected 
			if (selectedColorIndex == NULL_VALUE) {
				return NULL_VALUE;
			}
			// Refresh palette, else palette.Length will return 0
			if (palette.Length <= 0 || selectedColorIndex >= palette.Length) {
				GetSelectedColorHex();
			}
			return palette.Length > 0? palette[selectedColorIndex] : NULL_VALUE;
		}
		
		public Color GetSelectedColorHex()
		{
			// If palette is empty, try to take it from livery Manager
			if (palette.Length == 0 && id != 0 && id != -1) {
				this.palette = LiveryManager.getLiveryById(id).palette;
			}
			// No palette available, return white
			if (palette.Length == 0) {
				selectedColorIndex = -1;
				return Color.white;
			}
			// Set the first object if couldn't be set before
			if (selectedColorIndex == -1 || selectedColorIndex >= palette.Length) {
				selectedColorIndex = 0;
			}
			// Return selected color
			return Utils.HexToColor(colorValues[palette[selectedColorIndex]]);
		}
	}
}
