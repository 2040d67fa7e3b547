/*
 * Tags which kind of value a parsed JSON entry holds.
 */
namespace Boomlagoon.JSON
{
	public enum JSONValueType
	{
		String,
		Number,
		Ulong,
		Long,
		Object,
		Array,
		Boolean,
		Null,
	}
}
