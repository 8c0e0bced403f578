using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Microsoft.Practices.Unity;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// The progress dialog: the caller starts its work thread, then ShowProgressWindow blocks
    /// until the work thread calls CloseProgressWindow. The Stop button sets the stop event and
    /// cancels the stop source, which the work code can watch.
    /// </summary>
    public class VALVARIAProgressService : IProgressService
    {
        private Window _owner;
        private Window _window;
        private TextBlock _header;
        private TextBlock _footer;
        private ProgressBar _bar;
        private Button _stop;
        private Dispatcher _dispatcher;
        private ManualResetEvent _stopEvent = new ManualResetEvent(false);
        private CancellationTokenSource _stopSource = new CancellationTokenSource();

        public void Initialize(Window owner)
        {
            _owner = owner;
            _stopEvent = new ManualResetEvent(false);
            _stopSource = new CancellationTokenSource();
            _dispatcher = Dispatcher.CurrentDispatcher;
            _header = new TextBlock { Margin = new Thickness(8), TextWrapping = TextWrapping.Wrap };
            _footer = new TextBlock { Margin = new Thickness(8), TextWrapping = TextWrapping.Wrap };
            _bar = new ProgressBar { Height = 18, Margin = new Thickness(8), IsIndeterminate = true };
            _stop = new Button { Content = "Stop", MinWidth = 75, Margin = new Thickness(8), HorizontalAlignment = HorizontalAlignment.Right };
            _stop.Click += (s, e) =>
            {
                _stop.IsEnabled = false;
                _stopEvent.Set();
                _stopSource.Cancel();
            };
            StackPanel panel = new StackPanel();
            panel.Children.Add(_header);
            panel.Children.Add(_bar);
            panel.Children.Add(_footer);
            panel.Children.Add(_stop);
            _window = new Window
            {
                Content = panel,
                Width = 420,
                SizeToContent = SizeToContent.Height,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                WindowStyle = WindowStyle.ToolWindow,
                WindowStartupLocation = owner != null ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen
            };
        }

        public void InitializeProgressWindow(string header)
        {
            InitializeProgressWindow(header, 0);
        }

        /// <summary>
        /// Sets the header; a maximum above 0 makes the bar count steps up to it.
        /// </summary>
        public void InitializeProgressWindow(string header, int maximum)
        {
            OnUI(() =>
            {
                _header.Text = header;
                _bar.IsIndeterminate = maximum <= 0;
                _bar.Maximum = Math.Max(maximum, 1);
                _bar.Value = 0;
            });
        }

        public void RefreshHeader(string header)
        {
            OnUI(() => _header.Text = header);
        }

        public void RefreshProgress(string footer)
        {
            OnUI(() => _footer.Text = footer);
        }

        public void RefreshProgress(string footer, int value)
        {
            OnUI(() =>
            {
                _footer.Text = footer;
                _bar.Value = value;
            });
        }

        public void ShowStopButton(bool bshow = false)
        {
            OnUI(() => _stop.Visibility = bshow ? Visibility.Visible : Visibility.Collapsed);
        }

        public void StartWorkThread(ThreadStart start)
        {
            new Thread(start) { IsBackground = true }.Start();
        }

        public void StartWorkThread(ParameterizedThreadStart start, object paramter)
        {
            new Thread(start) { IsBackground = true }.Start(paramter);
        }

        /// <summary>
        /// Blocks until CloseProgressWindow runs. A close asked for before this call is queued on
        /// the dispatcher and runs once the dialog is up.
        /// </summary>
        public void ShowProgressWindow()
        {
            if (_owner != null && _owner.IsVisible)
            {
                _window.Owner = _owner;
            }
            _window.ShowDialog();
        }

        public void CloseProgressWindow()
        {
            CloseProgressWindow(null);
        }

        /// <summary>
        /// Runs start, if given, on the window's thread and then closes the window.
        /// </summary>
        public void CloseProgressWindow(ThreadStart start)
        {
            Window window = _window;
            _dispatcher.BeginInvoke(new Action(() =>
            {
                if (start != null) start();
                window.Close();
            }));
        }

        public WaitHandle GetStopEvent()
        {
            return _stopEvent;
        }

        public CancellationTokenSource GetStopSource()
        {
            return _stopSource;
        }

        public void UpdateUIElement(ParameterizedThreadStart start, object paramter)
        {
            OnUI(() => start(paramter));
        }

        private void OnUI(Action action)
        {
            if (_dispatcher.CheckAccess()) action();
            else _dispatcher.Invoke(action);
        }
    }

    /// <summary>
    /// Static access to the progress dialog. Initialize takes the IProgressService registered in
    /// the application's container, or a new VALVARIAProgressService.
    /// </summary>
    public static class VALVARIAProgressWindowHelp
    {
        private static IProgressService _service;

        public static void Initialize(Window owner = null)
        {
            IUnityContainer container = VALVARIAGlobalObjectAccessor.Instance.UnityContainer;
            _service = container != null && container.IsRegistered<IProgressService>()
                ? container.Resolve<IProgressService>()
                : new VALVARIAProgressService();
            _service.Initialize(owner);
        }

        public static void InitializeProgressWindow(string header)
        {
            _service.InitializeProgressWindow(header);
        }

        public static void InitializeProgressWindow(string header, int maximum)
        {
            _service.InitializeProgressWindow(header, maximum);
        }

        public static void RefreshHeader(string header)
        {
            _service.RefreshHeader(header);
        }

        public static void RefreshProgress(string footer)
        {
            _service.RefreshProgress(footer);
        }

        public static void RefreshProgress(string footer, int value)
        {
            _service.RefreshProgress(footer, value);
        }

        public static void ShowStopButton(bool bshow = false)
        {
            _service.ShowStopButton(bshow);
        }

        public static void StartWorkThread(ThreadStart start)
        {
            _service.StartWorkThread(start);
        }

        public static void StartWorkThread(ParameterizedThreadStart start, object paramter)
        {
            _service.StartWorkThread(start, paramter);
        }

        public static void ShowProgressWindow()
        {
            _service.ShowProgressWindow();
        }

        public static void CloseProgressWindow()
        {
            _service.CloseProgressWindow();
        }

        public static WaitHandle GetStopEvent()
        {
            return _service.GetStopEvent();
        }

        public static CancellationTokenSource GetStopSource()
        {
            return _service.GetStopSource();
        }
    }
}
