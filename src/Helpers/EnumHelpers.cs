/*
 * Case-insensitive string-to-enum helpers: ToEnum throws on an unknown name, while IsEnum returns
 * false instead, though numeric text such as "7" parses.
 */
using System;

namespace ElteTo.Optimizely.Helpers
{
    public static class EnumHelpers
    {
        public static T ToEnum<T>(this string value)
        {
            return (T)Enum.Parse(typeof(T), value, true);
        }

        public static bool IsEnum<T>(this string value) where T : struct
        { 
            if (Enum.TryParse(value, true, out T _)) 
            { 
                return true; 
            } 
            
            return false; 
        }
    }
}
