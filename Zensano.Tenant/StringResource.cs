using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Zensano.Tenant
{
    /// <summary>
    /// Key and value pair that raises PropertyChanged whenever Value is set, even to the same text.
    /// This is how ResourceLoader's culture switch reaches the bindings made by StringExtension.
    /// </summary>
    public class StringResource : INotifyPropertyChanged
    {
        public StringResource(string key, string value)
        {
            this.Key = key;
            this.Value = value;
        }

        public string Key { get; }

        public string Value
        {
            get => this.value;
            set
            {
                // No equality check is made here, so every assignment notifies listeners.
                this.value = value;
                this.OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private string value;
    }
}
