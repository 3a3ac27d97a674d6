/*
 * Enum helpers that capitalise the first character of a value's name and list every value of an
 * enum type.
 */
using System;
using UnityEngine;

namespace Assets.Extensions
{
    /// <summary>
    /// Extensions for enums
    /// </summary>
    public static class EnumExt
    {
        public static string ToStandardProperCaseNameString(this Enum param)
        {
            string enumString = param.ToString();
            return string.Format("{0}{1}", enumString.Substring(0, 1).ToUpper(), enumString.Substring(1));
        }

        /// <summary>
        /// The argument only supplies EnumT; its value is ignored.
        /// </summary>
        public static EnumT[] Values<EnumT>(this EnumT param) where EnumT : struct
        {
            return (EnumT[])Enum.GetValues(typeof(EnumT));
        }
    }

}
