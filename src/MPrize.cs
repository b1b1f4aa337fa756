/*
 * Holds one prize read through LitJson: integer type, value and kind fields, plus a string map of
 * extra details. For prizes of kind 0 it builds a localized notification text.
 */
using System;
using System.Collections.Generic;
using LitJson;

public class MPrize
{
	[JsonMapper.Include]
	private int type;
	
	[JsonMapper.Include]
	private int val;
	
	[JsonMapper.Include]
	private int what;
	
	[JsonMapper.Include]
	private Dictionary<string, string> data = new Dictionary<string, string>();

	public MPrize ()
	{
	}
	
	public int Type {
		get {
			return this.type;
		}
		set {
			type = value;
		}
	}

	public int Value {
		get {
			return this.val;
		}
		set {
			val = value;
		}
	}
	
	public int What {
		get {
			return this.what;
		}
		set {
			what = value;
		}
	}
	
	public Dictionary<string, string> Data {
		get {
			return this.data;
		}
		set {
			data = value;
		}
	}
	
	/// <summary>
	/// Only kind 0 yields text; other kinds return an empty string. Example: type 2 with league "1"
	/// uses key prizes.notification.label_0_2 and league label F2. A missing "position" or "league"
	/// entry throws, and so does a league that is not an integer.
	/// </summary>
	public string getDescription ()
	{
		string message = string.Empty;
		if (what == 0) {
			string pos = Translate.l("race.labels.rank" + data["position"]);
			string key = "prizes.notification.label_"+ what + "_" + type;
			Dictionary<string, string> vars = new Dictionary<string, string>();
			vars.Add("pos", pos);
			vars.Add("val", Utils.formatCurrency(val));
			vars.Add("league", "F" + (int.Parse(data["league"]) + 1));
			message = Translate.l(key, vars, false);
		}
		
		return message;
	}
}
