/*
 * Exposes the formula editor pad's own bubbling routed events and re-raises clicks from its inner
 * parameter control and number-and-operator pad under them, so containers can subscribe on the pad
 * itself instead of on its children. SetUpdateStatus turns a qualified property string into a
 * default parameter for the inner parameter control and switches that control into or out of
 * update mode.
 */
using System.Windows;
using System.Windows.Controls;

namespace BelneLia.TorroRex.Utility
{
    public partial class FormulaEditorPad : UserControl
    {
        #region Public Events Declaration

        /// <summary>
        /// Each event is registered with bubble routing, so a handler on any ancestor element
        /// receives it after the pad raises it.
        /// </summary>
        public static readonly RoutedEvent ApplyButtonClickEvent = EventManager.RegisterRoutedEvent(
    "ApplyButtonClickEvent", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(FormulaEditorPad));

        public static readonly RoutedEvent NumberAndOperatorPadClickEvent = EventManager.RegisterRoutedEvent(
    "NumberAndOperatorPadClickEvent", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(FormulaEditorPad));

        public static readonly RoutedEvent UpdateButtonClickEvent = EventManager.RegisterRoutedEvent(
    "UpdateButtonClickEvent", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(FormulaEditorPad));

        public static readonly RoutedEvent IsExpandedChangedEvent = EventManager.RegisterRoutedEvent(
    "IsExpandedChangedEvent", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(FormulaEditorPad));

        /// <summary>
        /// These CLR wrappers only add and remove handlers on the routed event, so subscribing here
        /// and calling AddHandler with the matching static field are equivalent.
        /// </summary>
        public event RoutedEventHandler ApplyButtonClick
        {
            add { AddHandler(ApplyButtonClickEvent, value); }
            remove { RemoveHandler(ApplyButtonClickEvent, value); }
        }

        public event RoutedEventHandler NumberAndOperatorPadClick
        {
            add { AddHandler(NumberAndOperatorPadClickEvent, value); }
            remove { RemoveHandler(NumberAndOperatorPadClickEvent, value); }
        }

        public event RoutedEventHandler UpdateButtonClick
        {
            add { AddHandler(UpdateButtonClickEvent, value); }
            remove { RemoveHandler(UpdateButtonClickEvent, value); }
        }

        public event RoutedEventHandler IsExpandedChanged
        {
            add { AddHandler(IsExpandedChangedEvent, value); }
            remove { RemoveHandler(IsExpandedChangedEvent, value); }
        }

        /// <summary>
        /// Raises a new ApplyButtonClick with the pad as source, so listeners see the pad rather
        /// than the inner control that was clicked.
        /// </summary>
        private void PropertyParaControl_ApplyButtonClick(object sender, RoutedEventArgs e)
        {
            RoutedEventArgs newArgs = new RoutedEventArgs(FormulaEditorPad.ApplyButtonClickEvent, this);
            this.RaiseEvent(newArgs);
        }

        private void PropertyParaControlPad_UpdateButtonClick(object sender, RoutedEventArgs e)
        {
            RoutedEventArgs newArgs = new RoutedEventArgs(FormulaEditorPad.UpdateButtonClickEvent, this);
            this.RaiseEvent(newArgs);
        }

        private void NumberAndOperatorPad_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the other relays, this keeps the original source of the inner click, so
            // listeners can tell which number or operator element was pressed.
            RoutedEventArgs newArgs = new RoutedEventArgs(NumberAndOperatorPadClickEvent, e.OriginalSource);
            RaiseEvent(newArgs);
        }
        #endregion

        #region Help methods

        public void SetUpdateStatus(string defaultPropertyString)
        {
            if (CustomTextBox.IsQualifiedPropertyString(defaultPropertyString))
            {
                // Substring drops the first and last character, so a 7-character string passes its
                // middle 5 characters as the default parameter.
                PropertyParaControlPad.SetDefaultPropertyPara(defaultPropertyString.Substring(1, defaultPropertyString.Length - 2));
                PropertyParaControlPad.SetUpdateStatus(true);
            }
            else
            {
                // Any string the check rejects switches update mode off without setting a default
                // parameter.
                PropertyParaControlPad.SetUpdateStatus(false);
            }
        }
        #endregion


    }
}
