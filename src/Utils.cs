/*
 * Static helpers for a Unity racing-management UI. They turn numbers and durations into display
 * strings and convert between packed RGB integers and Unity colours. Other methods fill labels,
 * sliders, sprites and textures that a FinderBaseClass looks up by a caller's base path plus fixed
 * child paths, so the prefab hierarchy must match those strings. The comparison methods pick
 * arrows and colours from deltaPerc, write getPercDiff text, and swap the two slider values when
 * the second item is lower. The store-house and buildings methods copy server records into
 * singleton models, resume their timers and then save through CurrentUserParameters.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using common.model;
using viewer.model;

/// <summary>
/// Every member shown is static; the only mutable shared state is cultureInfo, set through
/// setCultureInfo, and the uniqueId counter.
/// </summary>
public class Utils
{
	public const char Euro = '€';
	/// <summary>
	/// Colours stored as packed 0xRRGGBB integers for HexToColor(int); textGreen and textRed colour
	/// the futureValue labels in refreshCarProgressBar.
	/// </summary>
	public const int textGreen = 6218017;
	public const int textDarkGreen = 4304914;
	public const int textRed = 13241112;
	public const int textWhite = 16777215;
	/// <summary>
	/// Culture used by formatCurrency. Until setCultureInfo runs it is null, and string.Format with
	/// a null provider falls back to the current culture.
	/// </summary>
	static System.Globalization.CultureInfo cultureInfo = null;

    /// <summary>
    /// Child paths under a skills container, appended directly to the caller's basestr with no
    /// separator added, so basestr must supply any leading path. Each skill has a slider, a value
    /// label, a comparison label and an arrow sprite.
    /// </summary>
    static string bendsProgBarName = "SkillsContainer/_progressBarBends";
    static string bendsValueName = "SkillsContainer/_labelDriverBendsValue";
    static string bendsNextValueName = "SkillsContainer/__labelDriverBendsUpgradeValue";
    static string bendsIconName = "SkillsContainer/__spriteDriverUpgradeBendsArrow";

    static string straiProgBarName = "SkillsContainer/_progressBarStraight";
    static string straiValueName = "SkillsContainer/_labelDriverStraightsValue";
    static string straiNextValueName = "SkillsContainer/__labelDriverStraightsUpgradeValue";
    static string straiIconName = "SkillsContainer/__spriteDriverUpgradeStraigthsArrow";

    static string overtProgBarName = "SkillsContainer/_progressBarOvertaking";
    static string overtValueName = "SkillsContainer/_labelDriverOvertakingsValue";
    static string overtNextValueName = "SkillsContainer/__labelDriverOvertakingsUpgradeValue";
    static string overIconName = "SkillsContainer/__spriteDriverUpgradeOvertakingsArrow";

    /// <summary>
    /// Colour of a comparison label when both drivers' skills are equal, given as 0-255 components
    /// divided into Unity's 0-1 range.
    /// </summary>
    static Color  equalColor = new Color(241f/255f, 173f/255f, 99f/255f);

	/// <summary>
	/// The field is static, so the culture set here applies to every later formatCurrency call from
	/// any caller.
	/// </summary>
	public static void setCultureInfo(System.Globalization.CultureInfo c){
		cultureInfo = c;
	}
    /// <summary>
    /// Unpacks a 0xRRGGBB integer: each mask and shift isolates one byte, which is divided by 255
    /// into 0-1. Example: 0x00FF80 gives r 0, g 1 and b 128/255 ≈ 0.502. Bits above the low 24 are
    /// masked away, so alpha comes only from the parameter.
    /// </summary>
    public static Color HexToColor(int pColor, float alpha=1f)
    {
        // Color is a struct, so all four fields must be assigned before it can be returned.
        Color c;
        c.r = ((pColor & 0xff0000) >> 16) / 255f;
        c.g = ((pColor & 0x00ff00) >> 8) / 255f;
        c.b = ((pColor & 0x0000ff)) / 255f;
        c.a = alpha;
        return c;
    }
	/// <summary>
	/// Moves an index by difference and wraps it into [0, arrayLenght). C#'s % keeps the sign of
	/// the dividend, so a negative sum leaves a negative remainder, which one addition lifts into
	/// range. Example: entry 1, difference -3, length 5 gives -2 % 5 = -2, then 3. An arrayLenght
	/// of 0 throws DivideByZeroException.
	/// </summary>
	public static int WrapIdAround(int entryNumber, int difference, int arrayLenght)
    {
        var result = (entryNumber + difference) % arrayLenght;

        if (result < 0)
        {
            result = result + arrayLenght;
        }
        return result;
    }
    /// <summary>
    /// Parses bare hex digits such as "00FF80"; a leading "#" or "0x" is not allowed by
    /// NumberStyles.HexNumber, so int.Parse throws FormatException. Alpha takes the default of 1.
    /// </summary>
    public static Color HexToColor(string s)
    {
        return HexToColor(int.Parse(s, System.Globalization.NumberStyles.HexNumber));
    }
    /// <summary>
    /// Reverse of HexToColor(string): two uppercase hex digits per byte with alpha dropped.
    /// Example: Color32(255, 0, 128, a) gives "FF0080".
    /// </summary>
    public static string ColorToHex(Color32 color)
    {
        string hex = color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2");
        return hex;
    }
    /// <summary>
    /// Null or empty input returns an empty string, never null; only the first character changes,
    /// using the current culture's upper-casing, so "driver" gives "Driver".
    /// </summary>
    public static string UCFirst(string s)
    {
        if (string.IsNullOrEmpty(s)) return string.Empty;
        return char.ToUpper(s[0]) + s.Substring(1);
    }
    /// <summary>
    /// Percent change from val1 to val2, relative to val1. With round set, one decimal is kept by
    /// scaling by 10, rounding and scaling back. Example: 200 to 250 gives 25; 3 to 4 gives
    /// 33.333…, then 333.33 rounds to 333 and the result is 33.3. A val1 of 0 follows float rules
    /// and yields an infinity or NaN instead of throwing.
    /// </summary>
    public static float deltaPerc(float val1, float val2, bool round = true)
    {
        float p = ((val2 - val1) / val1) * 100;
        if (round)
            p = Mathf.Round(p * 10f) / 10f;
        return p;
    }
    public static void DestroyAllChild(Transform parent)
    {
        // do destroy the object from the bottom of heriachy to up
        for (int i = parent.childCount - 1; i >= 0; i--)
        {
            // Detaching before Destroy matters because Unity destroys objects only at the end of
            // the frame; unparenting removes the child from parent at once, so childCount and
            // later lookups already reflect the removal.
            Transform t = parent.GetChild(i);
            t.parent = null;
            GameObject.Destroy(t.gameObject);
        }
    }

    /// <summary>
    /// Same as formatMinSec: 7 gives "07", 42 gives "42", and values of 100 or more are printed in
    /// full.
    /// </summary>
    public static string pad2(int v)
    {
        return formatMinSec(v);
    }

    public static string formatMinSec(int v)
    {
        if (v < 10) { return "0" + v; }
        return string.Empty + v;
    }

    /// <summary>
    /// Pads to three digits: 5 gives "005", 42 gives "042", and 123 or more prints unchanged.
    /// </summary>
    public static string formatMillis(int millis)
    {
        if (millis == 0) { return "000"; }
        if (millis < 10) { return "00" + millis; }
        if (millis < 100) { return "0" + millis; }
        return string.Empty + millis;
    }

    public static string formatCountDown(float time)
    {
        // The int cast binds before the division, so this is integer division on the truncated
        // seconds. Example: 125.9 gives min 2 and sec 5, printed as "02:05"; minute counts above
        // 99 print in full.
        int min = (int)time / 60;
        int sec = (int)time - (min * 60);
        return (min != 0 ? pad2(min) + ":" : "00:") + pad2(sec) + string.Empty;
    }

    /// <summary>
    /// The part after the colon is tenths of a second, not minutes. Example: 3.47 gives "03:4".
    /// </summary>
    public static string formatCountDownSeconds(float time)
    {
        int sec = (int)time;
        // Tenths are truncated by the cast, not rounded: 12.99 gives sec 12 and 0.99 × 10 = 9.9,
        // so ms is 9 and the result is "12:9".
        int ms = (int)((time - sec) * 10);
        return (sec != 0 ? pad2(sec) + ":" : "00:" ) + ms + string.Empty;
    }

	/// <summary>
	/// Formats m:ss:mmm, with the minute part omitted when zero and a colon before the
	/// milliseconds. Example: 83.456 gives min 1, sec 23 and millis (0.456 × 1000) truncated to
	/// 456, so "1:23:456"; 5.25 gives "05:250".
	/// </summary>
	public static string formatTimeMillis(float time) {
		int min = (int) time / 60;
		int sec = (int) time - (min * 60);
		int millis = (int)((time - min * 60 - sec) * 1000);
		return (min != 0 ? min + ":" : string.Empty) + pad2(sec) + ":" + formatMillis(millis);
	}

    /// <summary>
    /// Week 1 is the first week with at least four days, weeks start on Monday, and the calendar
    /// comes from the thread's current culture, not the cultureInfo field.
    /// </summary>
    public static int GetWeekNumber(DateTime dtPassed)
    {
        System.Globalization.CultureInfo ciCurr = System.Globalization.CultureInfo.CurrentCulture;
        int weekNum = ciCurr.Calendar.GetWeekOfYear(dtPassed, System.Globalization.CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
        return weekNum;
    }

    public static string formatTimeSeconds(int time)
    {
        // Widens to float and reuses the float overload.
        return formatTimeSeconds((float)time);
    }

    /// <summary>
    /// Splits a duration in seconds into days, hours, minutes and seconds, subtracting each emitted
    /// unit, and keeps only the two largest parts present. Example: 90061 is 1 d, 1 h, 1 m, 1 s and
    /// prints "1d 1h". Zero units are skipped, so 3605 prints "1h 5s".
    /// </summary>
    public static string formatTimeSeconds(float time)
    {
        List<string> l = new List<string>();
        int d = Mathf.FloorToInt(time / 60 / 60 / 24);
        if (d > 0)
        {
            l.Add(d + "d");
            time -= d * 60 * 60 * 24;
        }
        int h = Mathf.FloorToInt(time / 60 / 60);
        if (h > 0)
        {
            l.Add(h + "h");
            time -= h * 60 * 60;
        }
        int m = Mathf.FloorToInt(time / 60);
        if (m > 0)
        {
            l.Add(m + "m");
            time -= m * 60;
        }
        int s = Mathf.FloorToInt(time);
        // Seconds are added even when zero, so an input of 0 gives "0s". A negative time fails
        // every test, leaves the list empty, and the indexing below then throws
        // IndexOutOfRangeException.
        if (s >= 0)
        {
            l.Add(s + "s");
        }
        if (l.Count >= 2)
        {
            // Only the first two entries are joined, so smaller units after them are dropped
            // rather than rounded.
            return string.Join(" ", l.GetRange(0, 2).ToArray());
        }
        else {
            return l.ToArray()[0];
        }
    }

    /// <summary>
    /// Integer amounts go through the double overload, with the decimal count required here instead
    /// of defaulted.
    /// </summary>
    public static string formatCurrency(int c, int d)
    {
        return formatCurrency((double)c, d);
    }

	public static string formatCurrency(double c, int decimalLength = 0){
		if (decimalLength > 0) {
			// Rounds to decimalLength places by a round trip through fixed-point text before the
			// fraction test. Example: 1234.567 with 2 gives "1234.57" and then 1234.57, which
			// prints as "1,234.57" in an English culture.
			c = double.Parse(c.ToString("F"+decimalLength));
		}
		// The cast truncates toward zero, so c - i is the fraction: 12.5 gives i 12 and 0.5, which
		// takes the "N" path and prints "12.50" in cultures with two default decimals.
		int i = (int)c;
		// Whole amounts print with no decimals. A requested decimal count prints that many; any
		// other fraction switches to "N", the culture's default decimals (usually 2).
		if (decimalLength > 0 || c - i > 0) {
			return string.Format(cultureInfo, "{0:N" + (decimalLength > 0 ? decimalLength.ToString() : "") + "}", c);
		}
		// Whole amounts use N0, which adds group separators: 1500000 prints as "1,500,000" in an
		// English culture.
		return string.Format(cultureInfo, "{0:N0}", i);
    }

    /// <summary>
    /// Thousands labelled with "k". Example: 25000 gives "25k". Values up to 10000 are
    /// printed unchanged.
    /// </summary>
    public static string formatK(float value)
    {
        // value / 1000 is not rounded, so 12345 prints "12.345k"; float's default ToString uses
        // the current culture's decimal separator.
        return value > 10000 ? (value / 1000) + "k" : value.ToString();
    }

    public static double TimestampNow()
    {
        // Local now is paired with the local-shifted epoch in DateTimeToUnixTimestamp.
        return DateTimeToUnixTimestamp(DateTime.Now) ;
    }

    public static double DateTimeToUnixTimestamp(DateTime dateTime)
    {
        // The epoch DateTime has Unspecified kind, which ToLocalTime treats as UTC and shifts by
        // the local offset, so subtracting it from a local time gives seconds since the Unix
        // epoch. Math.Round rounds halves to even.
        return Math.Round((dateTime - new DateTime(1970, 1, 1).ToLocalTime()).TotalSeconds);
    }

	public static long getTimestamp(){
		// The rounded double has no fraction, so its default string has no decimal point and
		// long.Parse accepts it.
		return long.Parse(DateTimeToUnixTimestamp(DateTime.Now).ToString());
	}

    public static void mapRaceToGUI(FinderBaseClass _this, string basestr, MRace race)
    {
        // Reads track and lap count from the race and passes them to the overload below.
        mapRaceToGUI(_this, basestr, race.getTrack(), race.getTotalLaps());
    }

    /// <summary>
    /// Child paths here start with "/", while the skill and driver-data paths do not, so the form
    /// of basestr differs between these methods. The circuit image comes from
    /// Resources/Textures/CircuitAndMaps by the track's image name, and the track name passes
    /// through Translate.l.
    /// </summary>
    public static void mapRaceToGUI(FinderBaseClass _this, string basestr, MTrack track, int totalLaps)
    {
        _this.getTexture(basestr + "/circuitTexture").mainTexture = Resources.Load<Texture2D>("Textures/CircuitAndMaps/" + track.getImage());
        _this.getLabel(basestr + "/BendsNumLabel").text = track.getBends() + "%";
        _this.getLabel(basestr + "/LapNumLabel").text = totalLaps.ToString();
        _this.getLabel(basestr + "/TrackName").text = Translate.l(track.getName());
    }

    /// <summary>
    /// Shows one driver's skills with no comparison: value labels get the whole-number skill ("F0"
    /// rounds 72.6 to "73"), comparison labels are cleared and arrows hidden. Each slider value is
    /// the skill divided by 100, so a skill of 73 fills 0.73 of the bar. secondValue is set to a
    /// tiny positive number rather than zero.
    /// </summary>
    public static void refreshDriverSkills(FinderBaseClass _this, string basestr, MDriver driver)
    {
        float b = driver.getSkill(MDriver.Skills.curveAbility, -1);
        float s = driver.getSkill(MDriver.Skills.straightAbility, -1);
        float o = driver.getSkill(MDriver.Skills.overtackingAbility, -1);
        _this.getLabel(basestr + bendsValueName).text = b.ToString("F0");
        _this.getLabel(basestr + overtValueName).text = o.ToString("F0");
        _this.getLabel(basestr + straiValueName).text = s.ToString("F0");
        _this.getLabel(basestr + bendsNextValueName).text = "";
        _this.getLabel(basestr + overtNextValueName).text = "";
        _this.getLabel(basestr + straiNextValueName).text = "";
        _this.getGO(basestr + bendsIconName).SetActive(false);
        _this.getGO(basestr + overIconName).SetActive(false);
        _this.getGO(basestr + straiIconName).SetActive(false);
        _this.getSlider(basestr + bendsProgBarName).numberOfSteps = 100;
        _this.getSlider(basestr + bendsProgBarName).value = b / 100f;
        _this.getSlider(basestr + bendsProgBarName).secondValue = 0.0001f;
        _this.getSlider(basestr + overtProgBarName).numberOfSteps = 100;
        _this.getSlider(basestr + overtProgBarName).value = o / 100f;
        _this.getSlider(basestr + overtProgBarName).secondValue = 0.0001f;
        _this.getSlider(basestr + straiProgBarName).numberOfSteps = 100;
        _this.getSlider(basestr + straiProgBarName).value = s / 100f;
        _this.getSlider(basestr + straiProgBarName).secondValue = 0.0001f;
    }

	/// <summary>
	/// Compares driver1 (value labels) with driver2 (comparison labels) for bends, straights and
	/// overtaking, using one block per skill. Equal values show the "equal" icon with equalColor; a
	/// higher driver2 shows a green arrow and label; a lower driver2 shows a red arrow, red label
	/// and red bar background. Example: bends 60 against 55 is red, and after the swap the slider
	/// gets value 0.55 and secondValue 0.60.
	/// </summary>
	public static void refreshCompareDriverSkill(FinderBaseClass _this, string basestr, MDriver driver1, MDriver driver2)
    {
        // Scratch value for the swaps in the three "driver2 lower" branches.
        float apo_prog;

        float apo_r1b = driver1.getSkill(MDriver.Skills.curveAbility, -1);
        float apo_r1s = driver1.getSkill(MDriver.Skills.straightAbility, -1);
        float apo_r1o = driver1.getSkill(MDriver.Skills.overtackingAbility, -1);
        float apo_r2b = driver2.getSkill(MDriver.Skills.curveAbility, -1);
        float apo_r2s = driver2.getSkill(MDriver.Skills.straightAbility, -1);
        float apo_r2o = driver2.getSkill(MDriver.Skills.overtackingAbility, -1);
        // Arrows are shown in every case here; refreshDriverSkills hides them.
        _this.getGO(basestr + bendsIconName).SetActive(true);
        _this.getGO(basestr + straiIconName).SetActive(true);
        _this.getGO(basestr + overIconName).SetActive(true);

        // Written before any swap, so this label always shows driver1's skill; the swap below
        // changes only the slider.
        _this.getLabel(basestr + bendsValueName).text = apo_r1b.ToString("F0");
        if (apo_r1b == apo_r2b)
        {
            _this.getSprite(basestr + bendsIconName).spriteName = "equal";
            _this.getLabel(basestr + bendsNextValueName).text = apo_r2b.ToString("F0");
            _this.getLabel(basestr + bendsNextValueName).color = equalColor;
            _this.getSprite(basestr + bendsProgBarName + "/secondValueBG").spriteName = "progress-bar-green-1";
        }
        else if (apo_r1b < apo_r2b)
        {
            _this.getSprite(basestr + bendsIconName).spriteName = "arrow-green";
            _this.getLabel(basestr + bendsNextValueName).text = apo_r2b.ToString("F0");
            _this.getLabel(basestr + bendsNextValueName).color = Color.green;
            _this.getSprite(basestr + bendsProgBarName + "/secondValueBG").spriteName = "progress-bar-green-1";
        }
        else
        {
            _this.getSprite(basestr + bendsIconName).spriteName = "arrow-red";
            _this.getLabel(basestr + bendsNextValueName).text = apo_r2b.ToString("F0");
            _this.getLabel(basestr + bendsNextValueName).color = Color.red;
            _this.getSprite(basestr + bendsProgBarName + "/secondValueBG").spriteName = "progress-bar-red-1";
            // After the swap the slider's value holds the lower skill and secondValue the higher,
            // as in the other two branches.
            apo_prog = apo_r1b;
            apo_r1b = apo_r2b;
            apo_r2b = apo_prog;
        }
        _this.getSlider(basestr + bendsProgBarName).numberOfSteps = 100;
        _this.getSlider(basestr + bendsProgBarName).value = apo_r1b / 100f;
        _this.getSlider(basestr + bendsProgBarName).secondValue = apo_r2b / 100f;
        _this.getLabel(basestr + straiValueName).text = apo_r1s.ToString("F0");
        // Exact float equality: skills that differ by any fraction take an arrow branch even when
        // both print the same whole number under "F0".
        if (apo_r1s == apo_r2s)
        {
            _this.getSprite(basestr + straiIconName).spriteName = "equal";
            _this.getLabel(basestr + straiNextValueName).text = apo_r2s.ToString("F0");
            _this.getLabel(basestr + straiNextValueName).color = equalColor;
            _this.getSprite(basestr + straiProgBarName + "/secondValueBG").spriteName = "progress-bar-green-1";
        }
        else if (apo_r1s < apo_r2s)
        {
            _this.getSprite(basestr + straiIconName).spriteName = "arrow-green";
            _this.getLabel(basestr + straiNextValueName).text = apo_r2s.ToString("F0");
            _this.getLabel(basestr + straiNextValueName).color = Color.green;
            _this.getSprite(basestr + straiProgBarName + "/secondValueBG").spriteName = "progress-bar-green-1";
        }
        else
        {
            _this.getSprite(basestr + straiIconName).spriteName = "arrow-red";
            _this.getLabel(basestr + straiNextValueName).text = apo_r2s.ToString("F0");
            _this.getLabel(basestr + straiNextValueName).color = Color.red;
            _this.getSprite(basestr + straiProgBarName + "/secondValueBG").spriteName = "progress-bar-red-1";
            apo_prog = apo_r1s;
            apo_r1s = apo_r2s;
            apo_r2s = apo_prog;
        }
        _this.getSlider(basestr + straiProgBarName).numberOfSteps = 100;
        _this.getSlider(basestr + straiProgBarName).value = apo_r1s / 100f;
        _this.getSlider(basestr + straiProgBarName).secondValue = apo_r2s / 100f;
        // Overtaking follows the same three-way pattern as bends and straights.
        _this.getLabel(basestr + overtValueName).text = apo_r1o.ToString("F0");
        if (apo_r1o == apo_r2o)
        {
            _this.getSprite(basestr + overIconName).spriteName = "equal";
            _this.getLabel(basestr + overtNextValueName).text = apo_r2o.ToString("F0");
            _this.getLabel(basestr + overtNextValueName).color = equalColor;
            _this.getSprite(basestr + overtProgBarName + "/secondValueBG").spriteName = "progress-bar-green-1";
        }
        else if (apo_r1o < apo_r2o)
        {
            _this.getSprite(basestr + overIconName).spriteName = "arrow-green";
            _this.getLabel(basestr + overtNextValueName).text = apo_r2o.ToString("F0");
            _this.getLabel(basestr + overtNextValueName).color = Color.green;
            _this.getSprite(basestr + overtProgBarName + "/secondValueBG").spriteName = "progress-bar-green-1";
        }
        else
        {
            _this.getSprite(basestr + overIconName).spriteName = "arrow-red";
            _this.getLabel(basestr + overtNextValueName).text = apo_r2o.ToString("F0");
            _this.getLabel(basestr + overtNextValueName).color = Color.red;
            _this.getSprite(basestr + overtProgBarName + "/secondValueBG").spriteName = "progress-bar-red-1";
            apo_prog = apo_r1o;
            apo_r1o = apo_r2o;
            apo_r2o = apo_prog;
        }
        _this.getSlider(basestr + overtProgBarName).numberOfSteps = 100;
        _this.getSlider(basestr + overtProgBarName).value = apo_r1o / 100f;
        _this.getSlider(basestr + overtProgBarName).secondValue = apo_r2o / 100f;
    }

    public static void refreshDriverData(FinderBaseClass _this, string basestr, MDriver driver)
    {
        // Fills the identity panel: full name, level after the translated "driver.level" text,
        // school, age before the translated "driver.yearsOld" text, and a flag texture loaded from
        // Resources/flags as flag- followed by the nation.
        _this.getLabel(basestr + "DataContainer/_labelDriverName").text = driver.Name + " " + driver.Surname;
        _this.getLabel(basestr + "DataContainer/_labelDriverLevel").text = Translate.l("driver.level") + " " + driver.Level;
        _this.getLabel(basestr + "DataContainer/_labelDriverSchool").text = driver.School.ToString();
        _this.getLabel(basestr + "DataContainer/_labelDriverAge").text = driver.Age + " " + Translate.l("driver.yearsOld");
        _this.getTexture(basestr + "DataContainer/_spriteFlag").mainTexture = Resources.Load<Texture2D>("flags/flag-" + driver.Nation);
    }

    /// <summary>
    /// Compares currentCar with possibleCar on four bars under CarSkillCont/: speed, acceleration,
    /// reliability and total weight. With no track the raw maxima are compared; with a track, speed
    /// and acceleration use averages for the track's bends and reliability uses the Conf getters.
    /// For each bar, deltaPerc of the raw values picks the state, and futureValue shows getPercDiff
    /// of the same values.
    /// </summary>
    public static void refreshCarProgressBar(FinderBaseClass _this, string basestr, MQRCar currentCar, MQRCar possibleCar, MTrack track = null)
    {
        basestr = basestr + "CarSkillCont/";
        // resetSkills runs on both cars before any getter, so every figure below is read after the
        // reset.
        currentCar.resetSkills();
        possibleCar.resetSkills();

        // speed
        float current = track == null ? currentCar.getMaxSpeed() : currentCar.getAvgSpeedTrack(track.getBends());
        float possible = track == null ? possibleCar.getMaxSpeed() : possibleCar.getAvgSpeedTrack(track.getBends());
        float currentP = currentCar.getMaxSpeedPerc();
        float possibleP = track == null ? possibleCar.getMaxSpeedPerc() : possibleCar.getAvgSpeedTrackPerc(track.getBends());
        // delta is rounded to one decimal, so a change under 0.05% counts as zero and hides the
        // arrow. Example: 200 to 200.08 is 0.04%, which rounds to 0.
        float delta = deltaPerc(current, possible);

        bool activeArrow = true;
        string icon = "arrow-green";
        // In the zero case the futureValue colour is left unchanged, since that label is hidden
        // below.
        if (delta == 0){
            activeArrow = false;
            _this.getSprite(basestr + "SpeedProgBarSkillCont/SkillProgressBar/secondValueBG").spriteName = "progress-bar-green-1";
        } else if (delta > 0) {
            icon = "arrow-green";
            _this.getLabel(basestr + "SpeedProgBarSkillCont/futureValue").GetComponent<UILabel>().color = HexToColor(textGreen);
            _this.getSprite(basestr + "SpeedProgBarSkillCont/SkillProgressBar/secondValueBG").spriteName = "progress-bar-green-1";
        } else if (delta < 0) {
            icon = "arrow-red";
            _this.getLabel(basestr + "SpeedProgBarSkillCont/futureValue").GetComponent<UILabel>().color = HexToColor(textRed);
            _this.getSprite(basestr + "SpeedProgBarSkillCont/SkillProgressBar/secondValueBG").spriteName = "progress-bar-red-1";
            // scambio do posto
            float apo = currentP;
            // Puts the possible car's lower percentage in value and the current one in
            // secondValue, matching the driver comparison's ordering.
            currentP = possibleP;
            possibleP = apo;
        }

        _this.getLabel(basestr + "SpeedProgBarSkillCont/futureValue").gameObject.SetActive(activeArrow);
        _this.getSprite(basestr + "SpeedProgBarSkillCont/arrowSprite").spriteName = icon;
        _this.getSprite(basestr + "SpeedProgBarSkillCont/arrowSprite").gameObject.SetActive(activeArrow);

        // The text is set even when the label is hidden. The percentages go to the slider
        // unscaled, unlike the driver skills, which are divided by 100.
        _this.getLabel(basestr + "SpeedProgBarSkillCont/futureValue").text = getPercDiff(current, possible);
        _this.getSlider(basestr + "SpeedProgBarSkillCont/SkillProgressBar").numberOfSteps = 100;
        _this.getSlider(basestr + "SpeedProgBarSkillCont/SkillProgressBar").value = currentP;
        _this.getSlider(basestr + "SpeedProgBarSkillCont/SkillProgressBar").secondValue = possibleP;

        // acc
        float currentAcc = track == null ? currentCar.getMaxAcceleration() : currentCar.getAvgAccTrack(track.getBends());
        float possibleAcc = track == null ? possibleCar.getMaxAcceleration() : possibleCar.getAvgAccTrack(track.getBends());
        float currentAccP = currentCar.getMaxAccelerationPerc();
        float possibleAccP = track == null ? possibleCar.getMaxAccelerationPerc() : possibleCar.getAvgAccTrackPerc(track.getBends());
        float deltaAcc = deltaPerc(currentAcc, possibleAcc);

        activeArrow = true;
        icon = "arrow-green";
        if (deltaAcc == 0){
            activeArrow = false;
            _this.getSprite(basestr + "AccProgBarSkillCont/SkillProgressBar/secondValueBG").spriteName = "progress-bar-green-1";
        } else if (deltaAcc > 0){
            icon = "arrow-green";
            _this.getLabel(basestr + "AccProgBarSkillCont/futureValue").GetComponent<UILabel>().color = HexToColor(textGreen);
            _this.getSprite(basestr + "AccProgBarSkillCont/SkillProgressBar/secondValueBG").spriteName = "progress-bar-green-1";
        } else if (deltaAcc < 0){
            icon = "arrow-red";
            _this.getLabel(basestr + "AccProgBarSkillCont/futureValue").GetComponent<UILabel>().color = HexToColor(textRed);
            _this.getSprite(basestr + "AccProgBarSkillCont/SkillProgressBar/secondValueBG").spriteName = "progress-bar-red-1";
            // scambio di posto
            float apo = currentAccP;
            currentAccP = possibleAccP;
            possibleAccP = apo;
        }

        _this.getLabel(basestr + "AccProgBarSkillCont/futureValue").gameObject.SetActive(activeArrow);
        _this.getSprite(basestr + "AccProgBarSkillCont/arrowSprite").spriteName = icon;
        _this.getSprite(basestr + "AccProgBarSkillCont/arrowSprite").gameObject.SetActive(activeArrow);

        _this.getLabel(basestr + "AccProgBarSkillCont/futureValue").text = getPercDiff(currentAcc, possibleAcc);
        _this.getSlider(basestr + "AccProgBarSkillCont/SkillProgressBar").numberOfSteps = 100;
        _this.getSlider(basestr + "AccProgBarSkillCont/SkillProgressBar").value = currentAccP;
        _this.getSlider(basestr + "AccProgBarSkillCont/SkillProgressBar").secondValue = possibleAccP;

        // rel
        float currentRel = track == null ? currentCar.getReliability() : currentCar.getReliabilityConf();
        float possibleRel = track == null ? possibleCar.getReliability() : possibleCar.getReliabilityConf();
        float currentRelP = currentCar.getReliabilityPerc();
        float possibleRelP = track == null ? possibleCar.getReliabilityPerc() : possibleCar.getReliabilityConfPerc();
        float deltaRel = deltaPerc(currentRel, possibleRel);

        activeArrow = true;
        icon = "arrow-green";
        if (deltaRel == 0){
            activeArrow = false;
            _this.getSprite(basestr + "ReliabilityProgBarSkillCont/SkillProgressBar/secondValueBG").spriteName = "progress-bar-green-1";
        } else if (deltaRel > 0){
            icon = "arrow-green";
            _this.getLabel(basestr + "ReliabilityProgBarSkillCont/futureValue").GetComponent<UILabel>().color = HexToColor(textGreen);
            _this.getSprite(basestr + "ReliabilityProgBarSkillCont/SkillProgressBar/secondValueBG").spriteName = "progress-bar-green-1";
        } else if (deltaRel < 0){
            icon = "arrow-red";
            _this.getLabel(basestr + "ReliabilityProgBarSkillCont/futureValue").GetComponent<UILabel>().color = HexToColor(textRed);
            _this.getSprite(basestr + "ReliabilityProgBarSkillCont/SkillProgressBar/secondValueBG").spriteName = "progress-bar-red-1";
            // scambio di posto
            float apo = currentRelP;
            currentRelP = possibleRelP;
            possibleRelP = apo;
        }

        _this.getLabel(basestr + "ReliabilityProgBarSkillCont/futureValue").gameObject.SetActive(activeArrow);
        _this.getSprite(basestr + "ReliabilityProgBarSkillCont/arrowSprite").spriteName = icon;
        _this.getSprite(basestr + "ReliabilityProgBarSkillCont/arrowSprite").gameObject.SetActive(activeArrow);

        _this.getLabel(basestr + "ReliabilityProgBarSkillCont/futureValue").text = getPercDiff(currentRel, possibleRel);
        _this.getSlider(basestr + "ReliabilityProgBarSkillCont/SkillProgressBar").numberOfSteps = 100;
        _this.getSlider(basestr + "ReliabilityProgBarSkillCont/SkillProgressBar").value = currentRelP;
        _this.getSlider(basestr + "ReliabilityProgBarSkillCont/SkillProgressBar").secondValue = possibleRelP;

        // Total Weight
        float currentTW = Mathf.Floor(currentCar.getTotalWeightDisplay());
        float possibleTW = Mathf.Floor(possibleCar.getTotalWeightDisplay());
        float currentTWP = currentCar.getTotalWeightPerc();
        float possibleTWP = possibleCar.getTotalWeightPerc();
        float deltaTW = deltaPerc(currentTW, possibleTW);

        activeArrow = true;
        icon = "arrow-green";
        if (deltaTW == 0){
            activeArrow = false;
            _this.getSprite(basestr + "MaterialsProgBarSkillCont/SkillProgressBar/secondValueBG").spriteName = "progress-bar-green-1";
        } else if (deltaTW > 0){
            icon = "arrow-green";
            _this.getLabel(basestr + "MaterialsProgBarSkillCont/futureValue").GetComponent<UILabel>().color = HexToColor(textGreen);
            _this.getSprite(basestr + "MaterialsProgBarSkillCont/SkillProgressBar/secondValueBG").spriteName = "progress-bar-green-1";
        } else if (deltaTW < 0) {
            icon = "arrow-red";
            _this.getLabel(basestr + "MaterialsProgBarSkillCont/futureValue").GetComponent<UILabel>().color = HexToColor(textRed);
            _this.getSprite(basestr + "MaterialsProgBarSkillCont/SkillProgressBar/secondValueBG").spriteName = "progress-bar-red-1";
            // scambio di posto
            float apo = currentTWP;
            currentTWP = possibleTWP;
            possibleTWP = apo;
        }

        _this.getLabel(basestr + "MaterialsProgBarSkillCont/futureValue").gameObject.SetActive(activeArrow);
        _this.getSprite(basestr + "MaterialsProgBarSkillCont/arrowSprite").spriteName = icon;
        _this.getSprite(basestr + "MaterialsProgBarSkillCont/arrowSprite").gameObject.SetActive(activeArrow);

        _this.getLabel(basestr + "MaterialsProgBarSkillCont/futureValue").text = getPercDiff(currentTW, possibleTW);
        _this.getSlider(basestr + "MaterialsProgBarSkillCont/SkillProgressBar").numberOfSteps = 100;
        _this.getSlider(basestr + "MaterialsProgBarSkillCont/SkillProgressBar").value = currentTWP;
        _this.getSlider(basestr + "MaterialsProgBarSkillCont/SkillProgressBar").secondValue = possibleTWP;

    }

    /// <summary>
    /// Signed percent change as text with one decimal: "+" is added for increases and the number
    /// supplies the minus sign for decreases, while equal values give an empty string. Example: 200
    /// to 250 gives "+25.0%" and 250 to 200 gives "-20.0%".
    /// </summary>
    public static string getPercDiff(float val1, float val2)
    {
        string d = "";
        if (val2 - val1 != 0)
        {
            if (val2 - val1 > 0)
            {
                d = d + "+";
            }
            d = d + (100 * (val2 - val1) / val1).ToString("F1") + "%";
        }
        return d;
    }

    // over write entity with storehouse data
    public static void assignMStoreHouse(MStoreHouse sh)
    {
        // Applies a server store-house record to the local singletons in this order: the talent
        // scout's driver and optional candidate, the chief mechanic's current and possible
        // chassis, engine and tyres, the user's last-update stamp, each mechanic's timer, the
        // handyman, new driver proposals with the scout's timer, and finally a save. The
        // aerodynamic record feeds the Chassis component and the handyman.
        MTalentScout ts = MTalentScout.getInstance();
        ts.getDriver().copyFrom(sh.getMQRDriver(), true);
        // Without a candidate in the record, CurrentSearchingDriver keeps whatever it held before.
        if (sh.getMQRPossibleDriver() != null)
        {
            // The candidate is copied into a new MDriver rather than into the existing
            // CurrentSearchingDriver.
            MDriver possDr = new MDriver();
            possDr.copyFrom(sh.getMQRPossibleDriver(), true);
            ts.CurrentSearchingDriver = possDr;
        }

        ChiefMechanic cm = ChiefMechanic.getInstance();
        cm.getComponentByType(MQRComponent.CompType.Chassis).copyFrom(sh.getMQRAerodynamic());
        cm.getComponentByType(MQRComponent.CompType.Engine).copyFrom(sh.getMQREngine());
        cm.getComponentByType(MQRComponent.CompType.Tyres).copyFrom(sh.getMQRTyres());
        // The possible components are filled from the same records through
        // copyFromWithImproveData.
        cm.getPossibleComponentByType(MQRComponent.CompType.Chassis).copyFromWithImproveData(sh.getMQRAerodynamic());
        cm.getPossibleComponentByType(MQRComponent.CompType.Engine).copyFromWithImproveData(sh.getMQREngine());
        cm.getPossibleComponentByType(MQRComponent.CompType.Tyres).copyFromWithImproveData(sh.getMQRTyres());

        // long.Parse throws FormatException on a non-integer LastUpdate; by then the components
        // above are already copied, but no timer has been resumed.
        MUser.getInstance().LastUpdateStoreHouse = long.Parse(sh.LastUpdate);
        cm.getMechanicByType(MQRComponent.CompType.Chassis).resumeWorking(sh.getMQRAerodynamic().DeltaTime, sh.getMQRAerodynamic().Duration);
        cm.getMechanicByType(MQRComponent.CompType.Engine).resumeWorking(sh.getMQREngine().DeltaTime, sh.getMQREngine().Duration);
        cm.getMechanicByType(MQRComponent.CompType.Tyres).resumeWorking(sh.getMQRTyres().DeltaTime, sh.getMQRTyres().Duration);
        // The handyman's timer comes from the aerodynamic (chassis) record's Reg fields. A repair
        // this device did not start gets the start condition that the server's progress implies.
        if (!cm.Handyman.isWorking() && sh.getMQRAerodynamic().DurationReg > 0)
        {
            // done is the fraction already elapsed: DurationReg 100 with DeltaTimeReg 40 gives
            // 0.6. StartWorkPerc solves condition = start + done × (1 − start), so a condition of
            // 0.8 gives (0.8 − 0.6) / 0.4 = 0.5.
            float done = 1f - (float)sh.getMQRAerodynamic().DeltaTimeReg / sh.getMQRAerodynamic().DurationReg;
            cm.Handyman.StartWorkPerc = (cm.getCurrentCar().getConditionPerc() - done) / (1f - done);
        }
        // Runs whether or not the start condition was recomputed above.
        cm.Handyman.resumeWorking(sh.getMQRAerodynamic().DeltaTimeReg, sh.getMQRAerodynamic().DurationReg);

        // New driver proposals are made before the scout's timer resumes, and the scout state is
        // saved only after both.
        ts.proposeNewDrivers();
        ts.resumeWorking(sh.getMQRDriver().DeltaTime, sh.getMQRDriver().Duration);

        CurrentUserParameters.getInstance().saveCurrentTalentScout();
    }

    // over write entity with buildings data
    public static void assignMBuildings(MBuildings bs)
    {
        MasterBuilder mb = common.model.MasterBuilder.getInstance();
        // Each building is copied from its record, then resumeWorking is called on the value
        // copyFrom returns, using that record's DeltaTime and Duration; the save runs after all
        // three.
        mb.Garage.copyFrom(bs.QRGarage).resumeWorking(bs.QRGarage.DeltaTime, bs.QRGarage.Duration);
        mb.GymDriver.copyFrom(bs.QRGymDrivers).resumeWorking(bs.QRGymDrivers.DeltaTime, bs.QRGymDrivers.Duration);
        mb.ScoutOffice.copyFrom(bs.QRScoutOffice).resumeWorking(bs.QRScoutOffice.DeltaTime, bs.QRScoutOffice.Duration);
        CurrentUserParameters.getInstance().saveMasterBuilder();
    }

    /// <summary>
    /// Fisher–Yates shuffle: each position i swaps with a random index from i to the end.
    /// Random.Range with int arguments excludes the max, so the index is in [i, Length − 1] and
    /// self-swaps are possible, as a uniform shuffle needs. It draws from Unity's global random
    /// state, so Random.InitState makes the order repeatable; an empty array is left unchanged.
    /// </summary>
    public static void arrayShuffle<T>(T[] array)
    {
        for (var i = 0; i < array.Length; i++)
        {
            var temp = array[i];
            var random = UnityEngine.Random.Range(i, array.Length);
            array[i] = array[random];
            array[random] = temp;
        }
    }

    /// <summary>
    /// The counter is static, so ids are unique only within one run; the first call returns "1".
    /// </summary>
    private static int uniqueId = 0;
    public static string getUniqueId()
    {
        uniqueId++;
        return uniqueId.ToString();
    }

    /// <summary>
    /// Returns the lowercase hexadecimal MD5 of the input's bytes under Encoding.Default. A null
    /// input makes GetBytes throw ArgumentNullException.
    /// </summary>
    public static string md5(string input)
    {
        // Use input string to calculate MD5 hash
        MD5 md5 = System.Security.Cryptography.MD5.Create();
        byte[] inputBytes = System.Text.Encoding.Default.GetBytes(input);
        byte[] hash = md5.ComputeHash(inputBytes);

        // Convert the byte array to hexadecimal string
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < hash.Length; i++)
        {
            // "x2" pads each byte to two lowercase digits, so 0x0A becomes "0a" and the 16-byte
            // digest always yields 32 characters.
            sb.Append(hash[i].ToString("x2"));
        }
        return sb.ToString();
    }

    /// <summary>
    /// Gives the same 32-character lowercase hex string as md5.
    /// </summary>
    public static string hash(string input)
    {
        // Used for PlayerPrefs keys, so it must be the same in every run: string.GetHashCode is
        // not on .NET.
        return md5(input);
    }
}
