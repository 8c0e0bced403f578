using System.Windows;

namespace BelneLia.TorroRex.Utility
{
    using System;
    using System.Reflection;
    using System.Windows.Controls;

    // This attached dependency property can be applied onto any dependency object container
    // The best would be to assign attached property in the ResourceDictionary's Style for the TextBox class 
    // Just add TextBoxUpperCaseHelper.IsOnlyUpperCaseAllowed=true to the style setter properties to apply uppercase support for the TextBox class
    public class TextBoxUpperCaseHelper
    {
        // Attached dependency property
        public static readonly DependencyProperty IsOnlyUpperCaseAllowedProperty =
            DependencyProperty.RegisterAttached("IsOnlyUpperCaseAllowed", typeof(bool), typeof(TextBoxUpperCaseHelper),
                new UIPropertyMetadata(false, AddRemoveTextChanged));

        // Getter
        public static bool GetIsOnlyUpperCaseAllowed(DependencyObject obj)
        {
            if (obj == null)
                throw new ArgumentNullException();
            return (bool)obj.GetValue(IsOnlyUpperCaseAllowedProperty);
        }

        // Setter
        public static void SetIsOnlyUpperCaseAllowed(DependencyObject obj, bool value)
        {
            if (obj == null)
                throw new ArgumentNullException();
            obj.SetValue(IsOnlyUpperCaseAllowedProperty, value);
        }

        /// <summary>
        /// Runs whenever the attached value changes. Elements other than TextBox are ignored, so
        /// the property can sit on any container without effect.
        /// </summary>
        private static void AddRemoveTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            var tb = d as TextBox;
            if (tb == null) return;

            if ((bool)args.NewValue)
            {
                // Detach first so repeated true values never leave the handler attached twice,
                // which would make it run twice per change.
                tb.TextChanged -= Tb_TextChanged;
                tb.TextChanged += Tb_TextChanged;
            }
            else
            {
                tb.TextChanged -= Tb_TextChanged;
            }
        }

        private static void Tb_TextChanged(object sender, TextChangedEventArgs e)
        {
            var tb = sender as TextBox;
            if (tb == null) return;
            if (string.IsNullOrEmpty(tb.Text))
                return;

            // Setting Text raises TextChanged again, so this check is what ends the recursion once
            // the text is already upper case.
            if (tb.Text.ToUpperInvariant() == tb.Text)
                return;
            // backup caret position to fix issue with the cursor
            var caret = tb.CaretIndex;
            // Assigning Text moves the caret to the start; the saved index puts it back. This
            // assumes upper-casing keeps the length, otherwise the saved index may land elsewhere.
            tb.Text = tb.Text.ToUpperInvariant();
            tb.CaretIndex = caret;
        }

        /// <summary>
        /// Reads the backing field of an event by name and returns its subscribers, or null when no
        /// such field exists or nobody is subscribed. The field is looked up on the runtime type
        /// only, and p_Object must not be null.
        /// </summary>
        public static Delegate[] GetObjectEventList(object p_Object, string p_EventName)
        {
            var l_FieldInfo = p_Object.GetType().GetField(p_EventName,
                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance);
            if (l_FieldInfo == null) return null;
            var l_FieldValue = l_FieldInfo.GetValue(p_Object);
            var l_Delegate = l_FieldValue as Delegate;
            return l_Delegate != null ? l_Delegate.GetInvocationList() : null;
        }
    }
}
