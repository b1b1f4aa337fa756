/// <summary>
/// Four bonus kinds: time, driverCond, carCond and none.
/// </summary>
public enum bonusType
{
	time,
	driverCond,
	carCond,
	none
}
