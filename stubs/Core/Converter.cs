// Stand-in for the Welririx framework (the product's host, not to be had here): lenient conversions
// that give the null default for a value that is missing or does not convert.
using System;
using System.Globalization;
using Welririx.Core.Business;

namespace Welririx.Core
{
    public static class Converter
    {
        public const string DateFormat = "yyyy-MM-dd";

        public static int CastToInt(object p_Value)
        {
            if (p_Value is Enum || p_Value is int || p_Value is long || p_Value is short)
            {
                return Convert.ToInt32(p_Value);
            }
            int liValue;
            return Int32.TryParse(CastToString(p_Value).Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out liValue)
                ? liValue : NullDefault.IntDefault;
        }

        public static string CastToString(object p_Value)
        {
            if (p_Value == null || p_Value is DBNull)
            {
                return NullDefault.StringDefault;
            }
            if (p_Value is DateTime)
            {
                DateTime ldtValue = (DateTime)p_Value;
                return ldtValue == NullDefault.DateTimeDefault ? NullDefault.StringDefault : ldtValue.ToString(DateFormat, CultureInfo.InvariantCulture);
            }
            return Convert.ToString(p_Value, CultureInfo.InvariantCulture);
        }

        public static DateTime CastToDateTime(object p_Value)
        {
            if (p_Value is DateTime)
            {
                return (DateTime)p_Value;
            }
            DateTime ldtValue;
            return DateTime.TryParse(CastToString(p_Value), CultureInfo.InvariantCulture, DateTimeStyles.None, out ldtValue)
                ? ldtValue : NullDefault.DateTimeDefault;
        }

        public static bool StringToBoolean(string p_sValue)
        {
            string lsValue = (p_sValue ?? NullDefault.StringDefault).Trim().ToLowerInvariant();
            return lsValue == "true" || lsValue == "on" || lsValue == "1" || lsValue == "yes";
        }
    }
}
