/*
 * Unit tests pinning the output of the formatting helpers, the key hash and the encrypt/decrypt
 * round trip.
 */
using Xunit;

/// <summary>The formatting helpers, the hash of the PlayerPrefs keys and the AES helper.</summary>
public class UtilsTests
{
	[Fact]
	public void TimesAreFormattedForTheHud()
	{
		Assert.Equal("02:05", Utils.formatCountDown(125.9f));
		Assert.Equal("03:4", Utils.formatCountDownSeconds(3.47f));
		Assert.Equal("1:23:456", Utils.formatTimeMillis(83.4565f));
		// 90061 is 1d 1h 1m 1s and 3605 is 1h 0m 5s, so the expected text keeps two nonzero units
		// and skips zero ones.
		Assert.Equal("1d 1h", Utils.formatTimeSeconds(90061));
		Assert.Equal("1h 5s", Utils.formatTimeSeconds(3605));
		Assert.Equal("007", Utils.formatMillis(7));
		Assert.Equal("25k", Utils.formatK(25000));
		Assert.Equal("9000", Utils.formatK(9000));
	}

	[Fact]
	public void HashIsTheSameInEveryRun()
	{
		// A fixed expected digest requires the hash to give the same result on every run.
		Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Utils.hash("abc"));
	}

	[Fact]
	public void CryptThenDecryptGivesTheText()
	{
		string c = IntelliCrypt.crypt("league 3");
		Assert.NotEqual("league 3", c);
		Assert.Equal("league 3", IntelliCrypt.decrypt(c));
	}
}
