/*
 * A text box that lets only numeric characters be typed and keeps a tooltip that quotes its
 * current text.
 */
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public class VALVARIANumricTextBox : TextBox
    {
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Space is stopped at the key stage here rather than being left to the text-input
            // filter.
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }
            base.OnPreviewKeyDown(e);
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            if (!IsNumber(e.Text))
            {
                e.Handled = true;
            }
            base.OnPreviewTextInput(e);
        }

        /// <summary>
        /// char.IsNumber accepts any Unicode numeric character, not only 0 to 9. It rejects '.',
        /// ',' and '-', so decimals and negatives cannot be typed. An empty string counts as a
        /// number.
        /// </summary>
        private bool IsNumber(string text)
        {
            foreach (var c in text)
            {
                if (!char.IsNumber(c))
                {
                    return false;
                }
            }
            return true;
        }

        private string Tooltip  
        {
            get { return "Press Enter key to make the value({0}) take effect."; }  
        }

        public VALVARIANumricTextBox()  
        {
            // Text is still empty at construction, so the first tooltip reads value().
            ToolTip = string.Format(Tooltip, Text);
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            // Refreshed on every change; for example, Text "42" gives "Press Enter key to make the
            // value(42) take effect."
            ToolTip = string.Format(Tooltip, Text);  
            base.OnTextChanged(e);
        }
    }
}
