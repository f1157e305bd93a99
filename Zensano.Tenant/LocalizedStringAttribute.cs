/*
 * Marker attribute for properties, with no data, that derived classes inherit.
 */
using System;

namespace Zensano.Tenant
{
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public sealed class LocalizedStringAttribute : Attribute
    {
        public LocalizedStringAttribute()
        {
        }
    }
}
