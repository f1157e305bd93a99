/*
 * Keeps an Entry's text formatted as a money amount with two implied decimals, re-deriving the
 * text from its digits on every keystroke. On each TextChanged event, AmountEntry_TextChanged
 * calls Entry_check, which strips the text to digits (GetClearText) and rebuilds it with a decimal
 * point and thousands commas (GetFormatedText). Entry_check then writes the result back and moves
 * the cursor. Writing Text raises TextChanged again, so Entry_check returns early on text it
 * produced itself. _cursorPosition and _needCursorAdaptation carry the cursor position from one
 * event to the next.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public class AmountEntryBehavior : Behavior<Entry>
    {
        /// <summary>
        /// One shared instance; the cursor fields are instance state, so every entry that uses
        /// Instance shares _cursorPosition and _needCursorAdaptation.
        /// </summary>
        public static AmountEntryBehavior Instance = new AmountEntryBehavior();
        /// <summary>
        /// Set when the written text differs from what was typed, so that the next TextChanged only
        /// restores the cursor instead of reformatting.
        /// </summary>
        private bool _needCursorAdaptation;
        /// <summary>
        /// Starts at 4, the length of the empty value "0.00", so the cursor begins after the last
        /// digit.
        /// </summary>
        private int _cursorPosition = 4;

        private void AmountEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The handler expects a CTEntry sender; a hidden entry is unfocused instead of being
            // formatted.
            if (((CTEntry)sender).IsVisible)
            {
                // Any exception in the formatting pass is swallowed, and the cursor is put at the
                // end of the current text.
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
            var entry = (CTEntry)sender;
            // "0.00" is the formatter's own value for no digits, so it is left as is.
            if (e.NewTextValue == "0.00")
                return;

            #region Adapt cursor position from Android
            // Consumes the flag on the event raised by the previous write: it posts the saved
            // cursor position to the main thread and skips formatting this once.
            if (_needCursorAdaptation)
            {
                Device.BeginInvokeOnMainThread(() =>
                    entry.CursorPosition = _cursorPosition
                );
                _needCursorAdaptation = false;
                return;
            }
            #endregion

            // Empty text becomes "0.00"; the event raised by that write stops at the "0.00" check
            // above.
            if (string.IsNullOrEmpty(entry.Text))
            {
                entry.Text = GetFormatedText("");
                return;
            }
            var newText = e.NewTextValue ?? "";
            var oldText = e.OldTextValue ?? "";
            string formattedText = GetFormatedText(newText);
            // New text equal to the formatted old text is an echo of an earlier write, so nothing
            // changes.
            if (newText == GetFormatedText(oldText))
                return;
            // 12 characters fits "1,234,567.89", the largest nine-digit amount; a longer new text
            // is reverted to the old one.
            if (newText.Length > 12 || oldText.Length > 12)
            {
                if (newText.Length > 12)
                {
                    entry.Text = oldText;
                    _cursorPosition =
                        entry.CursorPosition;
                }
                return;
            }

            // Example: old "123.45" (6 chars) plus a typed 6 formats to "1,234.56" (8 chars), so
            // diff is 2 and the cursor shifts by the added digit and comma.
            var diff = formattedText.Length-oldText.Length;
            _cursorPosition += diff;
            if (formattedText.Length > oldText.Length)
            {
                if (entry.CursorPosition + 1 < entry.Text.Length)
                {
                    _cursorPosition =
                        entry.CursorPosition + 1 + (diff-1);
                    if(formattedText != newText)
                        _needCursorAdaptation = true;
                } 
            }

            if (formattedText.Length < oldText.Length)
            {
                if (entry.CursorPosition < oldText.Length)
                {
                    // On deletion the cursor moves back by how much the text shrank, never below
                    // 0.
                    _cursorPosition = entry.CursorPosition + diff;
                    if (_cursorPosition < 0)
                    {
                        _cursorPosition = 0;
                    }
                    if (formattedText != newText)
                        _needCursorAdaptation = true;

                }
            }
            // Setting Text raises TextChanged again; the early returns above handle that nested
            // event.
            entry.Text = formattedText;
            entry.CursorPosition = _cursorPosition;
        }

        private string GetClearText(string amount)
        {
            // Only digits are kept, then parsed as a long, which drops leading zeros: "0.05" gives
            // "005", then 5, then "5".
            var digits = "";
            for (var i = 0; i < amount.Length; i++)
            {
                if (char.IsDigit(amount[i]))
                    digits += amount[i].ToString();
            }
            long n;
            long.TryParse(digits, out n);

            // Zero or a failed parse, as with more digits than a long holds, gives "", which the
            // formatter turns into "0.00".
            if (n != 0)
            {
                return n.ToString();
            }
            return "";
        }

        private string GetFormatedText(string text)
        {
            var formattedText = "0.00";
            string digits = GetClearText(text);
            if (string.IsNullOrEmpty(digits))
            {
                return formattedText;
            }

            // One or two digits are padded as cents: "5" gives "0.05" and "57" gives "0.57".
            if (digits.Length == 1)
            {
                formattedText = "0.0" + digits;
            }
            else if (digits.Length == 2)
            {
                formattedText = "0." + digits;
            }
            else
            {
                formattedText = digits;
                if (digits.Length > 2)
                {
                    // Insert positions count from the right of the digit string, so earlier
                    // inserts don't shift later ones: "123456789" gives "1234567.89", then
                    // "1234,567.89", then "1,234,567.89".
                    formattedText = formattedText.Insert(digits.Length - 2, ".");
                }
                if (digits.Length > 5)
                {
                    formattedText = formattedText.Insert(digits.Length - 5, ",");
                }
                if (digits.Length > 8)
                {
                    formattedText = formattedText.Insert(digits.Length - 8, ",");
                }
                if (digits.Length > 11)
                {
                    formattedText = formattedText.Insert(digits.Length - 11, ",");
                }
            }
            return formattedText;
        }

        protected override void OnAttachedTo(Entry entry)
        {
            // Removing first keeps a repeated attach from adding the handler twice.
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
