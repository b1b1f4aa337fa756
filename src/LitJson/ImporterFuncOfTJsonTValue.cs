/*
 * Generic delegate that converts an input of type TJson into a TValue.
 */
namespace LitJson
{
	public delegate TValue ImporterFunc<TJson,TValue> (TJson input);
}
