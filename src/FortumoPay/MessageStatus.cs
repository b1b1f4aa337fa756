/*
 * Four message states in a fixed order: NotSent, Pending, Billed and Failed.
 */
namespace FortumoPay
{
	public enum MessageStatus
	{
		NotSent,
		Pending,
		Billed,
		Failed
	}
}
