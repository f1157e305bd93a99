using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public class AmountEntryBehavior : Behavior<Entry>
    {
        public static AmountEntryBehavior Instance = new AmountEntryBehavior();
        private bool _needCursorAdaptation;
        private int _cursorPosition = 4;

        private void AmountEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (((CTEntry)sender).IsVisible)
            {
                try
                {
                    this.Entry_check(ref sender, ref e);
                }
                catch
                {
                    ((CTEntry)sender).CursorPosition = _cursorPosition = ((CTEntry)sender).Text.Length;
                }
            }
            else
            {
                ((CTEntry)sender).Unfocus();
            }
        }

        private void Entry_check(ref object sender, ref TextChangedEventArgs e)
        {
            var ce = (CTEntry)sender;
            if (e.NewTextValue == "0.00")
                return;

            #region Adapt cursor position from Android
            if (_needCursorAdaptation)
            {
                Device.BeginInvokeOnMainThread(() =>
                    ce.CursorPosition = _cursorPosition
                );
                _needCursorAdaptation = false;
                return;
            }
            #endregion

            if (string.IsNullOrEmpty(ce.Text))
            {
                ce.Text = GetFormatedText("");
                return;
            }
            var etext = e.NewTextValue ?? "";
            var leText = e.OldTextValue ?? "";
            string lefText = GetFormatedText(etext);
            if (etext == GetFormatedText(leText))
                return;
            if (etext.Length > 12 || leText.Length > 12)
            {
                if (etext.Length > 12)
                {
                    ce.Text = leText;
                    _cursorPosition =
                        ce.CursorPosition;
                }
                return;
            }

            var diff = lefText.Length-leText.Length;
            _cursorPosition += diff;
            if (lefText.Length > leText.Length)
            {
                if (ce.CursorPosition + 1 < ce.Text.Length)
                {
                    _cursorPosition =
                        ce.CursorPosition + 1 + (diff-1);
                    if(lefText != etext)
                        _needCursorAdaptation = true;
                } 
            }

            if (lefText.Length < leText.Length)
            {
                if (ce.CursorPosition < leText.Length)
                {
                    _cursorPosition = ce.CursorPosition + diff;
                    if (_cursorPosition < 0)
                    {
                        _cursorPosition = 0;
                    }
                    if (lefText != etext)
                        _needCursorAdaptation = true;

                }
            }
            ce.Text = lefText;
            ce.CursorPosition = _cursorPosition;
        }

        private string GetClearText(string amount)
        {
            var retAmount = "";
            for (var i = 0; i < amount.Length; i++)
            {
                if (char.IsDigit(amount[i]))
                    retAmount += amount[i].ToString();
            }
            long n;
            long.TryParse(retAmount, out n);

            if (n != 0)
            {
                return n.ToString();
            }
            return "";
        }

        private string GetFormatedText(string etext)
        {
            var leText = "0.00";
            string noDigText = GetClearText(etext);
            if (string.IsNullOrEmpty(noDigText))
            {
                return leText;
            }

            if (noDigText.Length == 1)
            {
                leText = "0.0" + noDigText;
            }
            else if (noDigText.Length == 2)
            {
                leText = "0." + noDigText;
            }
            else
            {
                leText = noDigText[..];
                if (noDigText.Length > 2)
                {
                    leText = leText.Insert(noDigText.Length - 2, ".");
                }
                if (noDigText.Length > 5)
                {
                    leText = leText.Insert(noDigText.Length - 5, ",");
                }
                if (noDigText.Length > 8)
                {
                    leText = leText.Insert(noDigText.Length - 8, ",");
                }
                if (noDigText.Length > 11)
                {
                    leText = leText.Insert(noDigText.Length - 11, ",");
                }
            }
            return leText;
        }

        protected override void OnAttachedTo(Entry entry)
        {
            entry.TextChanged -= AmountEntry_TextChanged;
            entry.TextChanged += AmountEntry_TextChanged;
            base.OnAttachedTo(entry);
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.TextChanged -= AmountEntry_TextChanged;

            base.OnDetachingFrom(entry);
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
        }

    }
}
