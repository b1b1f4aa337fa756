/*
 * Generic delegate that writes a value of type T through a given JsonWriter.
 */
namespace LitJson
{
	public delegate void ExporterFunc<T> (T obj, JsonWriter writer);
}
