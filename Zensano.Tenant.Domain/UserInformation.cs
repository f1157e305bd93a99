/*
 * Profile data for a user, with contact fields and a list of properties. Each UserProperty is
 * immutable: name, address, apartment and image are fixed at construction.
 */
using System;
using System.Collections.Generic;

namespace Zensano.Tenant.Domain
{
    public class UserInformation
    {
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string PhoneNumber { get; set; }
        public List<UserProperty> Properties { get; set; }
        public string UserImage { get; set; }
    }

    public class UserProperty
    {
        private readonly Guid propertyLogoId;

        public UserProperty(string name, string address, string apartment, string image)
        {
            Name = name;
            Address = address;
            Apartment = apartment;
            this.propertyLogoId = Guid.Empty;
            PropertyImage = image;
        }

        public string Address { get; }

        public string Apartment { get; }

        public string Name { get; }

        public string PropertyImage { get; }

        /// <summary>
        /// Always Guid.Empty: the readonly field is set only in the constructor, which assigns
        /// Guid.Empty.
        /// </summary>
        public Guid PropertyLogoId => propertyLogoId;
    }
}
