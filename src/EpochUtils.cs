/*
 * Converts between DateTime and seconds since the UTC epoch. getSeconds normalises local times to
 * UTC before subtracting the fixed epoch. The reverse path adds the seconds to that epoch, then
 * either formats the result in local time or reads its UTC month and day.
 */
using System;

/// <summary>
/// Conversions between DateTime and seconds since the Unix epoch (UTC).
/// </summary>
public static class EpochUtils
{
	private static readonly DateTime _epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	public static double getNowUTCSeconds()
	{
		return getSeconds(DateTime.UtcNow);
	}

	public static double getSeconds(DateTime time)
	{
		// Only a Local kind is converted, so Unspecified is taken as already UTC.
		if (time.Kind == DateTimeKind.Local)
		{
			time = time.ToUniversalTime();
		}
		return (time - _epoch).TotalSeconds;
	}

	private static DateTime toDateTime(double seconds)
	{
		return _epoch.AddSeconds(seconds);
	}

	public static string secondsToDateString(double seconds)
	{
		return toDateTime(seconds).ToLocalTime().ToString("yyyy-MM-dd HH:mm");
	}

	public static int secondsToMonth(double seconds)
	{
		// Month and day come from the UTC date, while secondsToDateString shows local time.
		return toDateTime(seconds).Month;
	}

	public static int secondsToDay(double seconds)
	{
		return toDateTime(seconds).Day;
	}

	/// <summary>
	/// The two largest units: "2d 3h", "1h 20m", "5m 10s", "42s".
	/// </summary>
	public static string timeSpanToFormattedDateString(TimeSpan span)
	{
		// A negative span shows as "0s".
		if (span.Ticks < 0)
		{
			span = TimeSpan.Zero;
		}
		if (span.Days > 0)
		{
			// Smaller units are dropped, not rounded, so 2 days 3 h 59 m gives "2d 3h".
			return span.Days + "d " + span.Hours + "h";
		}
		if (span.Hours > 0)
		{
			return span.Hours + "h " + span.Minutes + "m";
		}
		if (span.Minutes > 0)
		{
			return span.Minutes + "m " + span.Seconds + "s";
		}
		return span.Seconds + "s";
	}
}
