/*
 * Describes a property for display and feature toggling. Three boolean flags mark parking and two
 * integrations as enabled, and the image members hold routes rather than image data. The class
 * nests its property group and units, and it carries the ticket appointment disclaimer settings, a
 * decimal tax rate, and the labels and disclaimer text for rent dues.
 */
using System;
using System.Collections.Generic;

namespace Zensano.Data
{
    public class PropertyDto
    {
        /// <summary>
        /// Declared with System.Boolean, which is the same type as bool.
        /// </summary>
        public Boolean IsTenantAppParkingEnabled { get; set; }

        public Boolean IsButterflyMxEnabled { get; set; }

        public Boolean IsRbcEventEnabled { get; set; }

        public string Address { get; set; }

        public IEnumerable<string> CarouselImageRoutes { get; set; }

        public string City { get; set; }

        public string ContactEmail { get; set; }

        public string FooterImageRoute { get; set; }

        public Guid Id { get; set; }

        public string LogotypeImageRoute { get; set; }

        public string LogoImageRoute { get; set; }

        public string Name { get; set; }

        public string Phone { get; set; }

        public PropertyGroupDto PropertyGroup { get; set; }

        public string StateCode { get; set; }

        public string Type { get; set; }

        public IEnumerable<UnitDto> Units { get; set; }

        public string ZipCode { get; set; }

        public string TicketAppointmentDisclaimer { get; set; }

        public bool IsTicketAppointmentDisclaimerEnabled { get; set; }

        public decimal PropertyTaxRate { get; set; }

        public string RentCurrentDueLabel { get; set; }

        public string RentDisclaimer { get; set; }

        public string RentPastDueLabel { get; set; }
    }
}
