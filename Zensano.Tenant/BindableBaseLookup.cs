/*
 * Copies a BaseLookup's id, name, abbreviation and image name into an object whose property
 * setters all go through the inherited SetProperty, adds an upper-cased copy of the name, and
 * starts every instance unselected.
 */
using Zensano.Data;
using System;

namespace Zensano.Tenant
{
    public class BindableBaseLookup : BaseViewModel
    {
        private string abrv;
        private Guid? id;
        private string imageName;
        private bool isSelected;
        private string name;
        private string uppercaseName;


        public BindableBaseLookup(BaseLookup domain)
        {
            Id = domain.Id;
            Name = domain.Name;
            // Written to the field rather than the property, so SetProperty is not called for it;
            // ToUpper uses the current culture, so "Oslo" becomes "OSLO", and a null Name throws
            // here.
            uppercaseName = domain.Name.ToUpper();
            Abrv = domain.Abrv;
            ImageName = domain.ImageName;
            IsSelected = false;
        }


        public string Abrv
        {
            get { return abrv; }
            set { SetProperty(ref abrv, value); }
        }

        public Guid? Id
        {
            get { return id; }
            set { SetProperty(ref id, value); }
        }

        public string ImageName
        {
            get { return imageName; }
            set { SetProperty(ref imageName, value); }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set { SetProperty(ref isSelected, value); }
        }

        public string Name
        {
            get { return name; }
            set { SetProperty(ref name, value); }
        }

        /// <summary>
        /// Keeps the value computed in the constructor; setting Name later leaves it unchanged.
        /// </summary>
        public string UppercaseName
        {
            get { return uppercaseName; }
            set { SetProperty(ref uppercaseName, value); }
        }
    }
}
