/*
 * Gives the time at a fixed hour offset from UTC, whatever the server's own zone.
 */
using System;
using System.Globalization;

public class ClsGetNow
{
    //当前时间：vTimeZone 为东区小时数（如 8）
    public static DateTime GetNowTimeZone(string vTimeZone)
    {
        return DateTime.UtcNow.AddHours(double.Parse(vTimeZone, CultureInfo.InvariantCulture));
    }
}
