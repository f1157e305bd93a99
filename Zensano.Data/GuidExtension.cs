/*
 * Treats null and Guid.Empty alike as empty; only the nullable overload is an extension method.
 */
using System;

namespace Zensano.Data
{
    public static class GuidExtension
    {
        public static bool IsNullOrEmpty(Guid value)
        {
            return value == Guid.Empty;
        }

        public static bool IsNullOrEmpty(this Guid? value)
        {
            return (value ?? Guid.Empty) == Guid.Empty;
        }
    }
}
