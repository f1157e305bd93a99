/*
 * Lookup record holding an optional Guid id, a name, an abbreviation and an image name.
 */
using System;

namespace Zensano.Data
{
    public class BaseLookup
    {
        public string Abrv { get; set; }

        public Guid? Id { get; set; }

        public string ImageName { get; set; }

        public string Name { get; set; }
    }
}
