// Stand-in for the vendor's WPF editors (Infragistics.Controls.Editors, Infragistics.Windows.Editors),
// which no package registry serves. Plain WPF controls with only the members the code uses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Infragistics.Controls.Editors
{
    /// <summary>The selection of a combo editor changed.</summary>
    public class SelectionChangedEventArgs : System.EventArgs
    {
        public SelectionChangedEventArgs(IList addedItems, IList removedItems)
        {
            AddedItems = addedItems;
            RemovedItems = removedItems;
        }

        public IList AddedItems { get; private set; }

        public IList RemovedItems { get; private set; }
    }

    /// <summary>A drop-down list editor: a plain WPF combo box inside.</summary>
    public class XamComboEditor : ContentControl
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(IEnumerable), typeof(XamComboEditor),
            new PropertyMetadata(null, (d, e) => ((XamComboEditor)d)._combo.ItemsSource = (IEnumerable)e.NewValue));

        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(
            "SelectedItem", typeof(object), typeof(XamComboEditor),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((XamComboEditor)d)._combo.SelectedItem = e.NewValue));

        private readonly ComboBox _combo = new ComboBox();

        public XamComboEditor()
        {
            Content = _combo;
            _combo.SelectionChanged += (s, e) =>
            {
                SetValue(SelectedItemProperty, _combo.SelectedItem);
                EventHandler<SelectionChangedEventArgs> handler = SelectionChanged;
                if (handler != null)
                {
                    handler(this, new SelectionChangedEventArgs(e.AddedItems, e.RemovedItems));
                }
            };
            _combo.DropDownOpened += (s, e) => { EventHandler handler = DropDownOpened; if (handler != null) handler(this, e); };
            _combo.DropDownClosed += (s, e) => { EventHandler handler = DropDownClosed; if (handler != null) handler(this, e); };
        }

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        public event EventHandler DropDownOpened;

        public event EventHandler DropDownClosed;

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public string DisplayMemberPath
        {
            get { return _combo.DisplayMemberPath; }
            set { _combo.DisplayMemberPath = value; }
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public int SelectedIndex
        {
            get { return _combo.SelectedIndex; }
            set { _combo.SelectedIndex = value; }
        }

        /// <summary>The selected items; the plain combo box selects one at most.</summary>
        public IList<object> SelectedItems
        {
            get { return _combo.SelectedItem == null ? new List<object>() : new List<object> { _combo.SelectedItem }; }
        }

        /// <summary>The items shown.</summary>
        public IList<object> Items
        {
            get { return _combo.Items.Cast<object>().ToList(); }
        }
    }
}

namespace Infragistics.Controls.Editors.Primitives
{
    /// <summary>The text box inside an editor.</summary>
    public class SpecializedTextBox : TextBox
    {
    }
}

namespace Infragistics.Windows.Editors.Events
{
    /// <summary>An editor went into edit mode.</summary>
    public class EditModeStartedEventArgs : RoutedEventArgs
    {
    }
}

namespace Infragistics.Windows.Editors
{
    using Infragistics.Windows.Editors.Events;

    /// <summary>A text editor: a plain text box that reports when editing starts.</summary>
    public class XamTextEditor : TextBox
    {
        public event EventHandler<EditModeStartedEventArgs> EditModeStarted;

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            EventHandler<EditModeStartedEventArgs> handler = EditModeStarted;
            if (handler != null)
            {
                handler(this, new EditModeStartedEventArgs());
            }
        }
    }

    /// <summary>A masked editor: text that keeps only the characters the mask allows.</summary>
    public class XamMaskedEditor : ContentControl
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text", typeof(string), typeof(XamMaskedEditor),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnTextChanged));

        public static readonly RoutedEvent TextChangedEvent = EventManager.RegisterRoutedEvent(
            "TextChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<string>), typeof(XamMaskedEditor));

        private readonly TextBox _box = new TextBox();
        private string _allowed;

        public XamMaskedEditor()
        {
            Content = _box;
            // Only typed characters are checked against the allowed set here. Pasted text and text
            // set through Text or Value skip that check. The library's masked editor holds all of
            // its text to the mask.
            _box.PreviewTextInput += (s, e) => e.Handled = _allowed != null && e.Text.Any(c => _allowed.IndexOf(c) < 0);
            _box.TextChanged += (s, e) => Text = _box.Text;
        }

        public event RoutedPropertyChangedEventHandler<string> TextChanged
        {
            add { AddHandler(TextChangedEvent, value); }
            remove { RemoveHandler(TextChangedEvent, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>The value as shown; setting it shows its text.</summary>
        public object Value
        {
            get { return Text; }
            set { Text = value == null ? string.Empty : Convert.ToString(value, System.Globalization.CultureInfo.CurrentCulture); }
        }

        /// <summary>A mask of the form "{char:N:chars}": at most N characters, each one of chars (a-b gives a range).</summary>
        public string Mask
        {
            get
            {
                return _mask;
            }
            set
            {
                _mask = value;
                _allowed = null;
                if (string.IsNullOrEmpty(value) || !value.StartsWith("{char:") || !value.EndsWith("}"))
                {
                    return;
                }
                string[] parts = value.Substring(6, value.Length - 7).Split(new[] { ':' }, 2);
                int length;
                if (parts.Length == 2 && int.TryParse(parts[0], out length))
                {
                    _box.MaxLength = length;
                    _allowed = ExpandRanges(parts[1]);
                }
            }
        }

        private string _mask;

        private static string ExpandRanges(string chars)
        {
            System.Text.StringBuilder result = new System.Text.StringBuilder();
            for (int i = 0; i < chars.Length; i++)
            {
                if (i + 2 < chars.Length && chars[i + 1] == '-' && i > 0)
                {
                    for (char c = chars[i]; c <= chars[i + 2]; c++)
                    {
                        result.Append(c);
                    }
                    i += 2;
                }
                else
                {
                    result.Append(chars[i]);
                }
            }
            return result.ToString();
        }

        private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            XamMaskedEditor editor = (XamMaskedEditor)d;
            string text = (string)e.NewValue ?? string.Empty;
            if (editor._box.Text != text)
            {
                editor._box.Text = text;
            }
            editor.RaiseEvent(new RoutedPropertyChangedEventArgs<string>((string)e.OldValue, text, TextChangedEvent));
        }
    }
}
