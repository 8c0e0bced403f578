/*
 * Declares a progress-window contract bound to an owner Window: it runs work through ThreadStart
 * delegates, refreshes the header, footer and progress value, and can show a stop button.
 */
using System.Threading;
using System.Windows;

namespace BelneLia.TorroRex.Utility
{
    public interface IProgressService
    {
        void Initialize(Window owner);
        void RefreshHeader(string header);
        void InitializeProgressWindow(string header, int maximum);
        void StartWorkThread(ThreadStart start);
        void StartWorkThread(ParameterizedThreadStart start, object paramter);
        void ShowStopButton(bool bshow = false);
        void ShowProgressWindow();
        void RefreshProgress(string footer, int value);
        void RefreshProgress(string footer);
        /// <summary>
        /// A stop request can be observed two ways: through this WaitHandle, or through the
        /// CancellationTokenSource that GetStopSource returns.
        /// </summary>
        WaitHandle GetStopEvent();
        void CloseProgressWindow();
        void CloseProgressWindow(ThreadStart start);
        void InitializeProgressWindow(string header);
        CancellationTokenSource GetStopSource();
        void UpdateUIElement(ParameterizedThreadStart start, object paramter);
    }
}
