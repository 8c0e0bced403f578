/*
 * Provides a WPF button that, when clicked, opens a drop-down menu of its Items, plus a
 * delegate-based command those items can run. Each CommandableSplitItem gives one menu entry its
 * header, command and parameter. On each click the button builds a fresh ContextMenu below itself
 * from the current Items, so edits to Items show at the next click.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// A command from an execute and a can-execute delegate, for split buttons.
    /// </summary>
    public class VALVARIASplitButtonCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Func<object, bool> _canExecute;

        public VALVARIASplitButtonCommand(Action<object> execute, Func<object, bool> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            // Handlers are attached to RequerySuggested, so WPF re-queries CanExecute whenever its
            // command manager suggests it; this class never raises the event itself.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            // A null can-execute delegate leaves the command always enabled.
            return _canExecute == null || _canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }
    }

    /// <summary>
    /// An entry of a VALVARIASplitButton: its text and the command it runs.
    /// </summary>
    public class CommandableSplitItem
    {
        public object Content { get; set; }
        public ICommand Command { get; set; }
        public object CommandParameter { get; set; }
    }

    /// <summary>
    /// A button that opens a menu of its Items under itself when clicked.
    /// </summary>
    public class VALVARIASplitButton : Button
    {
        private readonly ObservableCollection<CommandableSplitItem> _items = new ObservableCollection<CommandableSplitItem>();

        public ObservableCollection<CommandableSplitItem> Items
        {
            get { return _items; }
        }

        protected override void OnClick()
        {
            // Click handlers and the button's own Command run first; with no Items nothing more
            // happens.
            base.OnClick();
            if (_items.Count == 0)
            {
                return;
            }
            ContextMenu menu = new ContextMenu { PlacementTarget = this, Placement = PlacementMode.Bottom };
            foreach (CommandableSplitItem item in _items)
            {
                menu.Items.Add(new MenuItem { Header = item.Content, Command = item.Command, CommandParameter = item.CommandParameter });
            }
            menu.IsOpen = true;
        }
    }
}
