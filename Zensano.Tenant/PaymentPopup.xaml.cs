using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentPopup : BindablePopupPage<RentViewModel>
    {
        public PaymentPopup(RentViewModel args) : base(args)
        {
            InitializeComponent();

        }


        /// <summary>
        /// Reformats a typed amount as money text when focus leaves the entry; it is skipped while
        /// the full amount is being paid.
        /// </summary>
        void AmountEntry_Unfocused(object sender, FocusEventArgs e)
        {
            if (!ViewModel.PayFullAmount)
            {
                var entry = (CTEntry)sender;
                if (string.IsNullOrEmpty(entry.Text))
                    return;

                // For example, "1234" becomes "12.34". The text is assigned only when it actually
                // changes.
                var clearText = GetFormatedText(entry.Text);
                if (clearText != entry.Text)
                    entry.Text = clearText;

                entry.Unfocus();
            }
        }


        /// <summary>
        /// Keeps only the digits and drops leading zeros by parsing them as a long, so "$0.05"
        /// gives "5". All zeros, or digits too long for a long so that parsing fails, give an empty
        /// string.
        /// </summary>
        string GetClearText(string amount)
        {
            string text = "";
            for (int i = 0; i < amount.Length; i++)
            {
                if (char.IsDigit(amount[i]))
                    text += amount[i];
            }

            long.TryParse(text, out long number);
            if (number != 0)
                return number.ToString();
            else
                return string.Empty;
        }


        /// <summary>
        /// Treats the digits as cents. The last two become decimals, and commas are inserted every
        /// three digits. Positions count from the left, so each insert lands before earlier ones:
        /// "1234567" gives "12345.67", then "12,345.67". Empty input gives "0.00", and at most
        /// three commas are added.
        /// </summary>
        string GetFormatedText(string etext)
        {
            string formatedText = "0.00";
            var clearText = GetClearText(etext);

            if (string.IsNullOrEmpty(clearText))
                return formatedText;

            if (clearText.Length == 1)
                formatedText = "0.0" + clearText;
            else if (clearText.Length == 2)
                formatedText = "0." + clearText;
            else
            {
                formatedText = $"{clearText}";
                if (clearText.Length > 2)
                    formatedText = formatedText.Insert(clearText.Length - 2, ".");
                if (clearText.Length > 5)
                    formatedText = formatedText.Insert(clearText.Length - 5, ",");
                if (clearText.Length > 8)
                    formatedText = formatedText.Insert(clearText.Length - 8, ",");
                if (clearText.Length > 11)
                    formatedText = formatedText.Insert(clearText.Length - 11, ",");
            }
            return formatedText;
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs the view model's fade-in on a background task without awaiting it.
            Task.Run(async () => { await ViewModel.PopupFadeIn(); });
        }


        protected override void OnDisappearing()
        {
            // Turns the floating pay button back on as the popup closes.
            ViewModel.FloatingPayButtonEnabled = true;

            base.OnDisappearing();
        }
    }
}
