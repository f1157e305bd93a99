/*
 * Marker attribute for properties, with no data, limited to one per property.
 */
using System;

namespace Zensano.Tenant
{
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    public sealed class LocalizedObjectAttribute : Attribute
    {
        public LocalizedObjectAttribute()
        {
        }
    }
}
