/*
 * Hosts one content control supplied through SetContent and closes with DialogResult true only
 * when that content's CanClose agrees; Cancel always closes with false. The window takes keyboard
 * focus on every activation and once more after loading, when the application is idle. Callers can
 * realign or hide the button strip, insert command buttons, and recaption or hide buttons by
 * index.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Interaction logic for GenericWindow.xaml
    /// </summary>
    public partial class GenericWindow : Window
    {
        private IValvariaGenericWindowContent _genericContent;
        
        public GenericWindow()
        {
            InitializeComponent();
            ButtonOk.Click += new RoutedEventHandler(ButtonOk_Click);
            ButtonCancel.Click += new RoutedEventHandler(ButtonCancel_Click);
            this.Loaded += new RoutedEventHandler(GenericWindow_Loaded);

            Activated += GenericWindow_Activated;
        }

        void GenericWindow_Activated(object sender, EventArgs e)
        {
            Keyboard.Focus(this);
        }

        private void GenericWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Focus is deferred to ApplicationIdle so it is applied after pending higher-priority
            // dispatcher work from loading.
            this.Dispatcher.BeginInvoke(new Action(() => { Keyboard.Focus(this); }),System.Windows.Threading.DispatcherPriority.ApplicationIdle);
        }

        public void SuppressDefaultButton()
        {
            // After this call, pressing Enter no longer triggers OK.
            ButtonOk.IsDefault = false;
        }

        #region Event handling

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            if (CanCloseWnd())
            {
                this.DialogResult = true;
                this.Close();
            }
        }
        #endregion

        private bool CanCloseWnd()
        {
            // Without content, OK always closes the window.
            return (this.GenericContent == null) ||
               (this.GenericContent.CanClose());
        }

        public void SetContent(IValvariaGenericWindowContent content)
        {
            // Content is placed in row 0 of the grid; GetUI must return the same element on both
            // calls.
            ContentGrid.Children.Add(content.GetUI());
            Grid.SetRow(content.GetUI(), 0);
            GenericContent = content;
        }

        public IValvariaGenericWindowContent GenericContent
        {
            get { return _genericContent; }
            set { _genericContent = value; }
        }

        public void SetButtonAlignment(HorizontalAlignment setting)
        {
            ButtonPanel.HorizontalAlignment = setting;
        }

        public void AddButton(string buttoncaption, ICommand buttoncmd)
        {
            Button btnCmd = new Button() { Content = buttoncaption, Command = buttoncmd };
            // New buttons go in front of the existing ones, which shifts the indexes used by
            // SetButtonCation and CollapseButton; after one AddButton, index 0 is the new button.
            ButtonPanel.Children.Insert(0, btnCmd);
        }

        /// <summary>
        /// An out-of-range index or a child that is not a Button is silently ignored; omitting the
        /// command clears any command the button already had.
        /// </summary>
        public void SetButtonCation(int index, string buttoncaption, ICommand command = null)
        {
            if (ButtonPanel.Children.Count > index && index >= 0)
            {
                var btn = ButtonPanel.Children[index] as Button;
                if (btn != null)
                {
                    btn.Content = buttoncaption;
                    btn.Command = command;
                }
            }
        }

        public void CollapseAllButton(Visibility visibility) 
        {
            ButtonPanel.Visibility = visibility;
        }

        public void CollapseButton(int index, Visibility visibility)
        {
            if (ButtonPanel.Children.Count > index && index >= 0)
            {
                var btn = ButtonPanel.Children[index] as Button;
                if (btn != null)
                {
                    btn.Visibility = visibility;
                }
            }
        }

        public void SetHelpId(string helpid)
        {
            VALVARIAHelpProvider.SetHelpId(this, helpid);
        }
    }
}
