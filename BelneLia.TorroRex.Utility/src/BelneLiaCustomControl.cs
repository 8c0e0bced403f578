/*
 * Extends the WPF TextBox for building expressions from digits, operators and bracketed tokens,
 * and treats each "[...]" span as one unit. Three pieces work together to keep the caret and the
 * selection from landing inside a token: key filtering in CustomTextBox_PreviewKeyDown, the caret
 * correction in SetCaretIndex and the selection widening in OnSelectionChanged. Backspace or
 * Delete next to a token first selects it, so a second press removes it. Callers add text through
 * InsertPropertyString, InsertNumberOrOperator and ReplacePropertyString, and
 * ReplacePropertyString relies on a position recorded by an earlier double-click on a token. The
 * StatusUpdate routed event tells listeners that the text, caret or selection may have changed,
 * and CustomTextBoxAdorner draws a copy of the selection highlight over the box while
 * IsShowHightlightSelection is on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Documents;
using System.Globalization;
using System.Windows.Shapes;


namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Paste and Cut are disabled for all instances by the static constructor, drag-and-drop is off
    /// and unlisted keys are swallowed, so text mostly enters through the allowed keys or the
    /// public insert methods.
    /// </summary>
    public class CustomTextBox : System.Windows.Controls.TextBox
    {
        /// <summary>
        /// Holds the adorner made by addHighlightAdorner, so removeHighlightAdorner can take that
        /// same instance off the layer before a new one is added or when highlighting is turned
        /// off.
        /// </summary>
        CustomTextBoxAdorner _adorner;
        /// <summary>
        /// SelectionOpacity starts at 0.2, the value the IsShowHightlightSelection setter restores
        /// when highlighting is turned off; AllowDrop false keeps dropped text from bypassing the
        /// key filter.
        /// </summary>
        public CustomTextBox()
        {

            AllowDrop = false;
            AutoWordSelection = false;
            IsReadOnlyCaretVisible = false;
            qualifiedPropertyPosition = null;
            SelectionOpacity = 0.2;
            PreviewKeyDown += new KeyEventHandler(CustomTextBox_PreviewKeyDown);
            Unloaded += new RoutedEventHandler(CustomTextBox_Unloaded);
            SelectionChanged += new RoutedEventHandler(CustomTextBox_SelectionChanged);
            this.GotKeyboardFocus += new KeyboardFocusChangedEventHandler(CustomTextBox_GotKeyboardFocus);
            this.MouseDoubleClick += new MouseButtonEventHandler(CustomTextBox_MouseDoubleClick);
        }
        /// <summary>
        /// Start index of the token chosen by the last double-click, or null when that selection
        /// was not exactly one token; ReplacePropertyString reads it once and clears it, so each
        /// replacement needs a fresh double-click.
        /// </summary>
        public int? qualifiedPropertyPosition
        {
            get;
            set;
        }

        /// <summary>
        /// Records the position only when SelectedText passes IsQualifiedPropertyString, e.g. "[a]"
        /// selected at index 2 stores 2, while a selection of "[a]+1" or "12" clears it.
        /// </summary>
        private void  CustomTextBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (IsQualifiedPropertyString(SelectedText))
            {
                qualifiedPropertyPosition = SelectionStart;
            }
            else 
            {
                qualifiedPropertyPosition = null;
            } 
           
           
        }
        private bool _IsShowHightlightSelection;
        /// <summary>
        /// Turning this on draws the current selection once through addHighlightAdorner; the
        /// rectangle's geometry is taken at that moment and does not follow later selection changes
        /// unless the property is set again.
        /// </summary>
        public bool IsShowHightlightSelection
        {
            get
            {
                return _IsShowHightlightSelection;
            }
            // The rectangle keeps a visible opacity, 0.2 once SelectionOpacity has been set to 0,
            // while the native selection becomes invisible.
            set
            {
                _IsShowHightlightSelection = value;
                if (value)
                {                    
                    addHighlightAdorner();
                    SelectionOpacity = 0;
                }
                else
                {                                  
                    removeHighlightAdorner();
                    SelectionOpacity = 0.2;
                }
            }
        }
        /// <summary>
        /// Bubbling event without data, so listeners read the box's own properties. It fires on
        /// every PreviewKeyDown, before the read-only check and the key filter, and on focus or
        /// selection changes only while IsShowHightlightSelection is true.
        /// </summary>
        public static readonly RoutedEvent StatusUpdateEvent = EventManager.RegisterRoutedEvent("StatusUpdateEvent", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CustomTextBox));
        public event RoutedEventHandler StatusUpdate
        {
            add { AddHandler(StatusUpdateEvent, value); }
            remove { RemoveHandler(StatusUpdateEvent, value); }
        }

        private void RaiseStatusUpdateEvent()
        {
            RoutedEventArgs args = new RoutedEventArgs(StatusUpdateEvent, this);
            RaiseEvent(args);
        }

        /// <summary>
        /// Builds a rectangle from the character rectangle at SelectionStart to the one at the
        /// selection end and positions it with a TranslateTransform at the start's top-left;
        /// returns without drawing when no adorner layer is found above the box.
        /// </summary>
        private void addHighlightAdorner()
        {
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
            if (layer == null)
            {
                return;
            }
            Rectangle selectionHighlight = new Rectangle();
            Rect start = GetRectFromCharacterIndex(SelectionStart);
		    Rect end = GetRectFromCharacterIndex(SelectionStart + SelectionLength);
        
            // Swaps the ends when the end lies left of the start, so the width below is never
            // negative.
            if ((int)(end.Left - start.Left) < 0)
            {
                Rect temp = start;
                start = end;
                end = temp;
            }
            // Both sizes are truncated to whole units, e.g. ends at 12.6 and 40.3 give a width of
            // 27.
            selectionHighlight.Width = (int)(end.Left - start.Left);
            selectionHighlight.Height = (int)start.Height;
            selectionHighlight.Fill = this.SelectionBrush;
            // Falls back to 0.2 when SelectionOpacity is 0, which is its value when this runs
            // again while highlighting is already on.
            selectionHighlight.Opacity = this.SelectionOpacity > 0 ? this.SelectionOpacity : 0.2;
            
            TranslateTransform translateTransform = new TranslateTransform(start.Left, start.Top);
            
            // Removes any earlier adorner first, so only the newest highlight stays on the layer.
            removeHighlightAdorner();

            _adorner = new CustomTextBoxAdorner(this, selectionHighlight,translateTransform);

            layer.Add(_adorner);
        }

        /// <summary>
        /// Removes only the adorner this box created, and only if the layer still lists it for this
        /// box, so calling it with no highlight present does nothing.
        /// </summary>
        private void removeHighlightAdorner()
        {
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
            if (layer == null)
            {
                return;
            }
            if (_adorner != null)
            {
                Adorner[] adorners = layer.GetAdorners(this);
                if (adorners != null)
                {
                    if (adorners.Contains(_adorner))
                    {
                        layer.Remove(_adorner);
                    }
                }
            }
        }

        /// <summary>
        /// Focus and selection changes raise StatusUpdate only while highlighting is on, so
        /// listeners can refresh what the highlight shows.
        /// </summary>
        private void CustomTextBox_GotKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            if (this.IsShowHightlightSelection)
            {
                RaiseStatusUpdateEvent();
            }
        }
        private void CustomTextBox_SelectionChanged(object sender, RoutedEventArgs e)
        {
            if (this.IsShowHightlightSelection)
            {
                RaiseStatusUpdateEvent();
            }
        }


        private void CustomTextBox_Unloaded(object sender, RoutedEventArgs e)
        {
        }



        /// <summary>
        /// Class-level bindings make Paste and Cut report CanExecute false and mark the query
        /// handled, so those commands are unavailable on every CustomTextBox whatever invokes them;
        /// Copy is untouched.
        /// </summary>
        static CustomTextBox()
        {
           
            CommandManager.RegisterClassCommandBinding(typeof(CustomTextBox), new CommandBinding(ApplicationCommands.Paste, null, (sender, e) => { e.CanExecute = false; e.Handled = true; }));
            CommandManager.RegisterClassCommandBinding(typeof(CustomTextBox), new CommandBinding(ApplicationCommands.Cut, null, (sender, e) => { e.CanExecute = false; e.Handled = true; }));
        }



        /// <summary>
        /// Runs before the TextBox handles the key. It first pulls the caret out of a token, then
        /// raises StatusUpdate, and then lets the switch decide which keys reach the base control;
        /// setting e.Handled stops the key from editing the text.
        /// </summary>
        private void CustomTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            int idx = this.CaretIndex;
            string text = this.Text;
            if (!String.IsNullOrEmpty(text) && text.Contains("[") && text.Contains("]"))
            {
                // The caret is inside a token when the next ']' after it comes before the next
                // '[', or when a ']' follows and no '[' does; e.g. in "1+[ab]" with the caret at
                // 4, ']' is at 5 and no '[' follows.
                int startPos = text.IndexOf("[", idx);
                int endPos = text.IndexOf("]", idx);
                if (startPos != -1 && endPos != -1 && endPos < startPos)
                {
                    // Any key but Left or Right is swallowed and the caret moves to the nearer
                    // token edge; there is no return, so the switch below still runs against the
                    // corrected caret.
                    if (e.Key != Key.Left && e.Key != Key.Right)
                    {
                        e.Handled = true;
                        this.SetCaretIndex();
                    }

                }
                else if (startPos == -1 && endPos != -1)
                {
                    if (e.Key != Key.Left && e.Key != Key.Right)
                    {
                        e.Handled = true;
                        this.SetCaretIndex();
                    }

                }
            }
            RaiseStatusUpdateEvent();
            // A read-only box swallows every key, but only after StatusUpdate has been raised.
            if (IsReadOnly)
            {
                e.Handled = true;
                return;
            }
            switch (e.Key)
            {
                // A whole selected token is removed in one step. With the caret just after ']',
                // the token is selected instead and the key is swallowed, so a second Backspace
                // deletes it; every other case falls through to the base control's normal
                // deletion.
                case Key.Back:
                    if (CaretIndex > 0)
                    {
                        int selectionstart = this.SelectionStart;
                        if (this.SelectedText.StartsWith("[") && this.SelectedText.EndsWith("]"))
                        {
                            this.Text = Text.Remove(this.SelectionStart, this.SelectionLength);
                            this.CaretIndex = selectionstart;
                            e.Handled = true;
                            return;
                        }
                        int caretIdx = this.CaretIndex;
                        if (this.Text.Substring(this.CaretIndex - 1, 1) == "]")
                        {
                            string strDel = this.Text.Substring(0, this.CaretIndex);
                            if (!String.IsNullOrEmpty(strDel))
                            {
                                // Selects back to the last '[' before the caret, e.g. "12+[ab]"
                                // with the caret at 7 selects from 3 with length 4.
                                int pos = strDel.LastIndexOf('[');
                                CaretIndex = pos;
                                SelectionStart = pos;
                                SelectionLength = caretIdx - pos;
                            }
                            e.Handled = true;
                            return;
                        }
                    }
                    break;

                // Mirrors Backspace: a selected token is removed at once, and with no selection
                // and the caret on a '[', the token ahead is selected for a second press.
                case Key.Delete:

                    if (this.SelectionLength > 0)
                    {
                        int selectionstart = this.SelectionStart;
                        if (this.SelectedText.StartsWith("[") && this.SelectedText.EndsWith("]"))
                        {
                            this.Text = Text.Remove(this.SelectionStart, this.SelectionLength);
                            this.CaretIndex = selectionstart;
                            e.Handled = true;
                            return;
                        }
                    }
                    else 
                    {
                        if (!string.IsNullOrEmpty(Text) && CaretIndex != Text.Length)
                        {
                            // The caret is moved out of any token before the character at it is
                            // checked.
                            SetCaretIndex();
                            int caretIdx = this.CaretIndex;
                            if (this.Text.Substring(this.CaretIndex, 1) == "[")
                            {
                                string strDel = this.Text.Substring(this.CaretIndex);
                                if (!String.IsNullOrEmpty(strDel))
                                {
                                    // The length stops before ']', e.g. caret 3 in "12+[ab]" gives
                                    // pos 3 and selects "[ab"; OnSelectionChanged then sees more
                                    // ']' than '[' after the selection and widens it to the full
                                    // "[ab]".
                                    int pos = strDel.IndexOf(']');
                                    CaretIndex = caretIdx;
                                    SelectionStart = caretIdx;
                                    SelectionLength = pos;
                                }
                                e.Handled = true;
                                return;
                            }

                        }
                    }
                    break;
                // With Shift held these keys are swallowed; without Shift they pass, so only their
                // unshifted characters can be typed.
                case Key.D1: case Key.D2: case Key.D3: case Key.D4: case Key.D5: case Key.D7:
                case Key.OemMinus: case Key.OemPeriod: case Key.Oem2:
                   if ((e.KeyboardDevice.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift) e.Handled = true;
                    break;

                // The opposite rule: OemPlus is accepted only with Shift.
                case Key.OemPlus:
                    if ((e.KeyboardDevice.Modifiers & ModifierKeys.Shift) != ModifierKeys.Shift) e.Handled = true;
                    break;

                // The keys listed from here on pass unchanged whatever the modifiers, so D0, D6,
                // D8 and D9 work with or without Shift.
                case Key.Return: 
                    break;
                case Key.End:
                    break;
                case Key.Home: 
                    break;
                case Key.Left: 
                    break;
                case Key.Right: 
                    break;
                case Key.D0: 
                    break;
                case Key.D6:
                    break;
                case Key.D8:
                    break;
                case Key.D9:
                    break;

                case Key.NumPad0: case Key.NumPad1: case Key.NumPad2: case Key.NumPad3: case Key.NumPad4:
                case Key.NumPad5: case Key.NumPad6: case Key.NumPad7: case Key.NumPad8: case Key.NumPad9: 
                case Key.Multiply: case Key.Add:
                    break;

                case Key.Subtract: case Key.Decimal: case Key.Divide: 
                    break;

                case Key.LeftShift: case Key.RightShift: 
                    break;

                // Every key not listed is swallowed, including letters, Space, Tab and the Up and
                // Down arrows.
                default: e.Handled = true; 
                    break;
            }
        }
        /// <summary>
        /// Moves the caret out of a token to its nearer edge. A token is open when more '[' than
        /// ']' precede the caret; frontPos counts characters between that '[' and the caret,
        /// backPos those before the next ']', and ties go right. E.g. in "a[abc]b", caret 3 gives 1
        /// and 2 and moves to 1, before '['; caret 4 gives 2 and 1 and moves to 6, after ']'.
        /// </summary>
        private void SetCaretIndex()
        {
            int idx = this.CaretIndex;
            string text = this.Text;
            // Nothing changes at either end of the text or when the text lacks either bracket.
            if (!String.IsNullOrEmpty(text) && text.Contains("[") && text.Contains("]")
               && idx != 0 && idx != text.Length)
            {
                string frontText = text.Substring(0, idx);
                string backText = text.Substring(idx, text.Length - idx);
                int sCount = frontText.Count(c => c == '[');
                int eCount = frontText.Count(c => c == ']');
                if (sCount > eCount)
                {
                    int frontPos = frontText.Length - frontText.LastIndexOf('[') - 1;
                    int backPos = backText.IndexOf("]", 0);
                    if (frontPos >= backPos)
                    {
                        CaretIndex = (idx + backPos + 1) > text.Length ? text.Length : (idx + backPos + 1);
                    }
                    else
                    {
                        CaretIndex = (idx - frontPos - 1) < 0 ? 0 : (idx - frontPos - 1);
                    }
                }
            }
        }
        /// <summary>
        /// Guards against re-entry: setting SelectionStart and SelectionLength below raises
        /// SelectionChanged again, and those nested calls must return without adjusting.
        /// </summary>
        private bool adjustSelectedTextOnProcess = false;
        /// <summary>
        /// Widens a selection whose ends cut into tokens so that it covers them whole. base runs
        /// first, so the SelectionChanged event fires for the unwidened selection and again as the
        /// adjusted one is set.
        /// </summary>
        protected override void OnSelectionChanged(RoutedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (this.SelectionLength == 0)
            {
                return;
            }
            // An empty selection and a selection of the whole text need no widening.
            if (this.Text == this.SelectedText)
            {
                return;
            }
            if (adjustSelectedTextOnProcess)
            {
                return;
            }
            bool start = false;
            bool end = false;
            int adjustSelectionStart = this.SelectionStart;
            int adjustSelectionEnd = this.SelectionStart + this.SelectionLength;
            if (this.SelectionStart == 0)
            {
                start = true;
                adjustSelectionStart = this.SelectionStart;
            }
            if ((this.SelectionLength + this.SelectionStart) == this.Text.Length)
            {
                end = true;
                adjustSelectionEnd = (this.SelectionLength + this.SelectionStart);
            }
            // The start moves back to the last '[' only when more '[' than ']' precede it; e.g. in
            // "1+[ab]+2", selecting "b]+" from 4 restarts at 2, giving "[ab]+".
            if (!start)
            {
                string textBeforeSelection = this.Text.Substring(0, this.SelectionStart);
                char startchar = '[';
                char endchar = ']';
                int sCount = textBeforeSelection.Count(s => s == startchar);
                int eCount = textBeforeSelection.Count(s => s == endchar);

                if (sCount > eCount)
                {
                    adjustSelectionStart = textBeforeSelection.LastIndexOf(startchar);
                    start = true;
                }
                else
                {
                    start = true;
                }
            }
            if (!end)
            {
                string textAfterSelection = this.Text.Substring(this.SelectionStart + this.SelectionLength);
                char startchar = '[';
                char endchar = ']';
                int sCount = textAfterSelection.Count(s => s == startchar);
                int eCount = textAfterSelection.Count(s => s == endchar);
                // The end moves past the next ']' only when more ']' than '[' follow it; e.g.
                // selecting "+[a" from 1 to 4 leaves "b]+2" after it, c is 1 and the end becomes
                // 6, giving "+[ab]".
                if (sCount < eCount)
                {
                    int c = textAfterSelection.IndexOf(endchar);
                    adjustSelectionEnd = this.SelectionLength + this.SelectionStart + c + 1;
                    end = true;
                }
                else
                {
                    end = true;
                }

            }
            if (start && end)
            {
                // SelectionStart is set before SelectionLength, and the flag makes the change
                // event from each assignment return at once.
                adjustSelectedTextOnProcess = true;
                this.SelectionStart = adjustSelectionStart;
                this.SelectionLength = adjustSelectionEnd - adjustSelectionStart;
                adjustSelectedTextOnProcess = false;
            }
        }
        /// <summary>
        /// Inserts at the caret after moving it out of any token, so the string does not land
        /// inside one, then focuses the box with the caret after the insert; e.g. "[x]" into "1+2"
        /// at caret 2 gives "1+[x]2" with the caret at 5.
        /// </summary>
        public void InsertPropertyString(string newPropStr)
        {
            string text = this.Text;
            this.SetCaretIndex();
            int pos = CaretIndex;
            if (String.IsNullOrEmpty(text))
            {
                Text = newPropStr;
            }
            else
            {
                string textAfter = text.Insert(pos, newPropStr);
                Text = textAfter;
            }
            Keyboard.Focus(this);
            CaretIndex = pos + newPropStr.Length;
        }
        /// <summary>
        /// Replaces the token recorded by the last double-click and selects the result. It returns
        /// false and leaves the text as it is when no position is recorded, either string is empty,
        /// or oriPropStr does not start exactly there; e.g. "1+[a]" with position 2 and ("[a]",
        /// "[b]") yields "1+[b]" with "[b]" selected.
        /// </summary>
        public bool ReplacePropertyString(string oriPropStr, string newPropStr)
        {
            var qpp = this.qualifiedPropertyPosition;
            // The position is cleared before any check, so it is used at most once whatever the
            // outcome.
            this.qualifiedPropertyPosition = null;
            
            if (qpp == null)
            {
                return false;
            }
            if (String.IsNullOrEmpty(oriPropStr))
            {
                return false;
            }
            if (String.IsNullOrEmpty(newPropStr))
            {
                return false;
            }
            if (Text != null && Text.Contains(oriPropStr))
            {
                // The search starts at the stored position and the match must begin exactly there;
                // the length test keeps IndexOf from throwing when the text has become shorter
                // than the stored index.
                int pos = qpp.Value <= Text.Length ? Text.IndexOf(oriPropStr, qpp.Value) : -1;
                if (pos == qpp.Value)
                {
                    string frontPropStr = Text.Substring(0, pos);
                    string afterPropStr = Text.Substring(pos + oriPropStr.Length);
                    Text = frontPropStr + newPropStr + afterPropStr;
                    this.Focus();
                    SelectionStart = pos;
                    SelectionLength = newPropStr.Length;
                    return true;
                }
                else 
                {
                    return false;
                }
            }
            else 
            {
                return false;   
            }
        }
        /// <summary>
        /// Dispatches input that comes from outside the keyboard. An int is inserted as digits, the
        /// string "Del" acts like Backspace through DelOperator, and any other value, the decimal
        /// separator included, is converted to a string and inserted as an operator.
        /// </summary>
        public void InsertNumberOrOperator(object obj)
        {
            NumberFormatInfo numberFormat = NumberFormatInfo.CurrentInfo;

            if (obj is int)
            {
                this.InsertNumber((int)obj);
            }
            else if (Convert.ToString(obj) == "Del")
            {
                this.DelOperator();
            }
            else if (Convert.ToString(obj) == numberFormat.CurrencyDecimalSeparator)
            {
                this.InsertOperator(Convert.ToString(obj));  
            }
            else
            {
                this.InsertOperator(Convert.ToString(obj));
            }
        }
        /// <summary>
        /// Inserts the number's text after moving the caret out of any token, e.g. 12 into "3+" at
        /// caret 2 gives "3+12" with the caret at 4.
        /// </summary>
        private void InsertNumber(int i)
        {
            this.SetCaretIndex();
            string text = this.Text;
            string numString = Convert.ToString(i);
            int pos = this.CaretIndex;
            if (String.IsNullOrEmpty(text))
            {
                Text = numString;
            }
            else
            {              
                string textAfter = text.Insert(pos, numString);            
                Text = textAfter;
            }
            Keyboard.Focus(this);
            CaretIndex = pos + numString.Length;
        }
        private void InsertOperator(string optr)
        {
            // Operators are lowercased with the invariant culture, then placed the same way
            // InsertNumber places digits.
            optr = optr.ToLowerInvariant();
            this.SetCaretIndex();
            string text = this.Text;
            int pos = this.CaretIndex;
            if (String.IsNullOrEmpty(text))
            {
                Text = optr;
            }
            else
            {
                string textAfter = text.Insert(pos, optr);
                Text = textAfter;
            }
            Keyboard.Focus(this);
            CaretIndex = pos + optr.Length;            
        }
        /// <summary>
        /// Backspace for callers without a keyboard, and it always focuses the box. A selected
        /// whole token is removed. Otherwise the caret is moved out of any token; then a ']' before
        /// the caret selects its token for the next call, any other character before it is deleted,
        /// and at position 0 nothing happens.
        /// </summary>
        private void DelOperator()
        {
            if (this.SelectedText.StartsWith("[") && this.SelectedText.EndsWith("]"))
            {
                int selectionstart = this.SelectionStart;
                this.Text = Text.Remove(this.SelectionStart, this.SelectionLength);
                this.CaretIndex = selectionstart;
                Keyboard.Focus(this);
                return;
            }
            else
            {
                Keyboard.Focus(this);
                this.SetCaretIndex();
                if (this.CaretIndex > 0)
                {
                    int caretIdx = this.CaretIndex;
                    if (this.Text.Substring(this.CaretIndex - 1, 1) == "]")
                    {
                        string strDel = this.Text.Substring(0, this.CaretIndex);
                        if (!String.IsNullOrEmpty(strDel))
                        {
                            int pos = strDel.LastIndexOf('[');
                            CaretIndex = pos;
                            SelectionStart = pos;
                            SelectionLength = caretIdx - pos;
                        }
                        return;
                    }
                    else
                    {
                        int iPos = this.CaretIndex;
                        Text = Text.Remove(iPos - 1, 1);
                        CaretIndex = iPos - 1;
                        Keyboard.Focus(this);
                        return;
                    }
                }
                else
                {
                    return;
                }
            }

        }
        /// <summary>
        /// True only for a non-empty string that starts with '[', ends with ']' and holds exactly
        /// one of each; "[a]" and "[]" pass, while "[a][b]" (two of each) and "a[b]" fail.
        /// </summary>
        public static bool IsQualifiedPropertyString(string str)
        {
            bool rtn = false;
            if (!string.IsNullOrEmpty(str))
            {
                if (str.StartsWith("[") && str.EndsWith("]"))
                {
                    char startSpacer = '[';
                    char endSpacer = ']';
                    int sCount, eCount;
                    sCount = str.Count(c => c == startSpacer);
                    if (sCount == 1)
                    {
                        eCount = str.Count(c => c == endSpacer);
                        if (eCount == 1)
                        {
                            rtn = true;
                        }
                    }
                }
            }
            return rtn;
        }
    }
    /// <summary>
    /// CustomTextBoxAdorner
    /// </summary>
    public class CustomTextBoxAdorner : Adorner
    {

        /// <summary>
        /// The rectangle built by addHighlightAdorner; it is returned as the only visual child and
        /// is also painted through a VisualBrush in OnRender.
        /// </summary>
        UIElement _element;

        /// <summary>
        /// Offset of the selection's start within the adorned box, appended in GetDesiredTransform.
        /// </summary>
        TranslateTransform _TT;
        public CustomTextBoxAdorner(UIElement adornedElement, UIElement element, TranslateTransform tt)
            : base(adornedElement)
        {
            _element = element;
            _TT = tt;  
        }
        protected override Visual GetVisualChild(int index)
        { return _element; }
        /// <summary>
        /// Paints the element's current look into its content bounds through a VisualBrush.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            var brush = new VisualBrush(_element);

            drawingContext.DrawRectangle(brush, null, VisualTreeHelper.GetContentBounds(_element));
        }
        protected override int VisualChildrenCount { get { return 1; } }
        /// <summary>
        /// Lays the element out at its desired size from the adorner's origin; its place over the
        /// text comes from the transform, not from this arrangement.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            _element.Arrange(new Rect(new Point(), _element.DesiredSize));
            return base.ArrangeOverride(finalSize);
        }
        /// <summary>
        /// Places the base transform first and the stored translation after it, so the rectangle is
        /// shifted by the start character's top-left within the box.
        /// </summary>
        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            GeneralTransformGroup result = new GeneralTransformGroup();
            result.Children.Add(base.GetDesiredTransform(transform));
            if (_TT != null)
            {
                result.Children.Add(_TT);
            }  
             return result;
        }
    }
}
