/*
 * Property group with a Guid id and a name, plus an optional company id and a company name.
 */
using System;

namespace Zensano.Data
{
    public class PropertyGroupDto
    {
        public Guid? CompanyId { get; set; }

        public string CompanyName { get; set; }

        public Guid Id { get; set; }

        public string Name { get; set; }
    }
}
