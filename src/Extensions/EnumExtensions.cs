/*
 * Finds an enum value's member by its ToString name and returns the member's first attribute of
 * type T, or null. An undefined value such as (ElteToCategoryTypes)9 prints "9", matches no
 * member, and returns null.
 */
using System;
using System.Linq;

namespace ElteTo.Optimizely.Extensions
{
    public static class EnumExtensions
    {
        public static T GetAttributesOfEnumValue<T>(this object enumVal) where T : Attribute
        {
            var memInfo = enumVal.GetType().GetMember(enumVal.ToString()).FirstOrDefault();
            if (memInfo == null)
            {
                return default(T);
            }
            var attributes = memInfo.GetCustomAttributes(typeof(T), false);
            return (attributes.Any())
                ? (T)attributes.FirstOrDefault()
                : default(T);
        }
    }
}
