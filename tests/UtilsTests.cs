using LitJson;
using Xunit;

/// <summary>Jobs 113, 115, 116: the formatting helpers, the AES helper and server packets read by JsonMapper.</summary>
public class UtilsTests
{
	[Fact]
	public void TimesAreFormattedForTheHud()
	{
		Assert.Equal("02:05", Utils.formatCountDown(125.9f));
		Assert.Equal("03:4", Utils.formatCountDownSeconds(3.47f));
		Assert.Equal("1:23:456", Utils.formatTimeMillis(83.4565f));
		Assert.Equal("1d 1h", Utils.formatTimeSeconds(90061));
		Assert.Equal("1h 5s", Utils.formatTimeSeconds(3605));
		Assert.Equal("007", Utils.formatMillis(7));
	}

	[Fact]
	public void HashIsTheSameForTheSameKey()
	{
		Assert.Equal(Utils.hash("common.model.MHandyMan.working"), Utils.hash("common.model.MHandyMan.working"));
		Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Utils.md5("abc"));
	}

	[Fact]
	public void CryptThenDecryptGivesTheText()
	{
		string c = IntelliCrypt.crypt("league 3");
		Assert.NotEqual("league 3", c);
		Assert.Equal("league 3", IntelliCrypt.decrypt(c));
	}

	[Fact]
	public void ServerPacketIsReadWithItsPrivateFields()
	{
		ServerPacket<int[]> p = JsonMapper.ToObject<ServerPacket<int[]>>("{\"resultOp\":true,\"errorCode\":0,\"errorMsg\":null,\"data\":[3,5]}");
		Assert.True(p.isResultOp());
		Assert.Equal(new[] { 3, 5 }, p.getData());
		ServerPacket<string> e = JsonMapper.ToObject<ServerPacket<string>>("{\"resultOp\":false,\"errorCode\":1004,\"errorMsg\":\"expired\"}");
		Assert.False(e.isResultOp());
		Assert.Equal(1004, e.getErrorCode());
	}
}
