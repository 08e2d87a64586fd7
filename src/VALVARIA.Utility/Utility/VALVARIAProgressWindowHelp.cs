/*
 * Shows a modal progress window on the UI thread while work runs on a background thread, with
 * state shared through static fields. Callers go in order: optionally Initialize with an owner,
 * then InitializeProgressWindow, then StartWorkThread, then ShowProgressWindow. The work thread
 * records its end and any exception under a lock, then asks the window to close.
 * ShowProgressWindow waits in the modal loop and rethrows the exception on the caller's thread.
 * The work can end before the window is shown, so the end is checked both before showing and once
 * the window has loaded.
 */
using System;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using BelneLia.TorroRex.UI.Dialogs;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Runs a piece of work on a background thread while a modal progress window shows; the window
    /// closes when the work ends.
    /// </summary>
    public static class VALVARIAProgressWindowHelp
    {
        /// <summary>
        /// Guards _workEnded and _workException, which the work thread writes and the UI thread
        /// reads.
        /// </summary>
        private static readonly object _sync = new object();
        private static Window _owner;
        private static VALVARIAProgressWindow _window;
        /// <summary>
        /// Starts true, so ShowProgressWindow with no work started returns at once.
        /// </summary>
        private static bool _workEnded = true;
        private static Exception _workException;

        public static void Initialize(Window owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// A progress window with an indeterminate bar.
        /// </summary>
        public static void InitializeProgressWindow(string header)
        {
            _window = new VALVARIAProgressWindow(header, 0);
        }

        /// <summary>
        /// A progress window that names the number of items processed.
        /// </summary>
        public static void InitializeProgressWindow(string header, int processCount)
        {
            _window = new VALVARIAProgressWindow(header, processCount);
        }

        public static void StartWorkThread(ThreadStart work)
        {
            // The thread closes the window this work started with, even if
            // InitializeProgressWindow later replaces _window.
            VALVARIAProgressWindow window = _window;
            lock (_sync)
            {
                // Reset before the thread starts, so a ShowProgressWindow that follows always
                // waits for this work.
                _workEnded = false;
                _workException = null;
            }
            Thread thread = new Thread(() =>
            {
                Exception error = null;
                try
                {
                    work();
                }
                catch (Exception ex)
                {
                    // The exception is kept here instead of ending the thread unhandled;
                    // ShowProgressWindow throws it again.
                    error = ex;
                }
                lock (_sync)
                {
                    _workEnded = true;
                    _workException = error;
                }
                if (window != null)
                {
                    // BeginInvoke does not block the worker. If the window is not yet visible,
                    // CloseAtWorkEnd does nothing, and the Loaded handler closes it instead.
                    window.Dispatcher.BeginInvoke(new Action(window.CloseAtWorkEnd));
                }
            });
            // A background thread does not keep the process alive when the application exits.
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// The Stop button closes the window without waiting for the work; while it is hidden the
        /// user cannot close the window.
        /// </summary>
        public static void ShowStopButton(bool show)
        {
            VALVARIAProgressWindow window = _window;
            if (window != null)
            {
                RunOnUIThread(window, () => window.ShowStopButton(show));
            }
        }

        /// <summary>
        /// Shows the progress window modally and returns when the work has ended, or at once if it
        /// already has. An exception of the work is thrown again here.
        /// </summary>
        public static void ShowProgressWindow()
        {
            VALVARIAProgressWindow window = _window;
            bool workEnded;
            lock (_sync)
            {
                workEnded = _workEnded;
            }
            if (window != null && !workEnded)
            {
                // The owner is used only once it has a window handle, that is, once it has been
                // shown.
                if (_owner != null && _owner != window && new WindowInteropHelper(_owner).Handle != IntPtr.Zero)
                {
                    window.Owner = _owner;
                    window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                }
                // Covers work that ends after the check above but before the dialog appears.
                window.Loaded += ProgressWindow_Loaded;
                window.ShowDialog();
                // Detached so that showing the same window again does not add the handler twice.
                window.Loaded -= ProgressWindow_Loaded;
            }

            Exception error;
            lock (_sync)
            {
                // If Stop closed the window before the work ended, no error is taken and this
                // returns while the work still runs.
                error = _workEnded ? _workException : null;
                _workException = null;
            }
            if (error != null)
            {
                // Rethrowing through ExceptionDispatchInfo keeps the worker's original stack
                // trace.
                ExceptionDispatchInfo.Capture(error).Throw();
            }
        }

        /// <summary>
        /// Runs the action with the argument on the application's UI thread.
        /// </summary>
        public static void UpdateUIElement(Action<object> action, object argument)
        {
            Application application = Application.Current;
            // Without a WPF application the action runs on the calling thread. Invoke blocks until
            // the UI thread has run it.
            if (application != null && !application.Dispatcher.CheckAccess())
            {
                application.Dispatcher.Invoke(new Action(() => action(argument)));
            }
            else
            {
                action(argument);
            }
        }

        /// <summary>
        /// Closes the window if the work ended while it was being shown.
        /// </summary>
        private static void ProgressWindow_Loaded(object sender, RoutedEventArgs e)
        {
            bool workEnded;
            lock (_sync)
            {
                workEnded = _workEnded;
            }
            if (workEnded)
            {
                ((VALVARIAProgressWindow)sender).CloseAtWorkEnd();
            }
        }

        private static void RunOnUIThread(Window window, Action action)
        {
            if (window.Dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                window.Dispatcher.Invoke(action);
            }
        }

        /// <summary>
        /// The progress window: header text, progress bar and Stop button.
        /// </summary>
        private class VALVARIAProgressWindow : Window
        {
            private readonly ProgressBar _progressBar;
            private readonly Button _stopButton;
            private bool _closeAllowed;

            public VALVARIAProgressWindow(string header, int processCount)
            {
                Resources.MergedDictionaries.Add(VALVARIADefaultStyles.CreateBasicResDictionary());
                Title = header;
                SizeToContent = SizeToContent.WidthAndHeight;
                ResizeMode = ResizeMode.NoResize;
                WindowStyle = WindowStyle.ToolWindow;
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
                ShowInTaskbar = false;

                // The bar is always indeterminate; processCount only extends the text, e.g.
                // "Importing" with 5 shows "Importing (5)", while Title keeps the header without
                // the count.
                _progressBar = new ProgressBar { Width = 320, Height = 18, Margin = new Thickness(0, 8, 0, 8), IsIndeterminate = true };
                if (processCount > 0)
                {
                    header += " (" + processCount + ")";
                }

                _stopButton = new Button { Content = "Stop", HorizontalAlignment = HorizontalAlignment.Right };
                _stopButton.Click += (sender, e) => CloseNow();
                // Closing is allowed until ShowStopButton(false) is called.
                _closeAllowed = true;

                StackPanel panel = new StackPanel { Margin = new Thickness(12) };
                panel.Children.Add(new TextBlock { Text = header, TextWrapping = TextWrapping.Wrap, MaxWidth = 320 });
                panel.Children.Add(_progressBar);
                panel.Children.Add(_stopButton);
                Content = panel;
            }

            public void ShowStopButton(bool show)
            {
                _stopButton.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
                // Hiding the button also makes OnClosing refuse the frame's own close button.
                _closeAllowed = show;
            }

            public void CloseAtWorkEnd()
            {
                if (IsVisible)
                {
                    CloseNow();
                }
            }

            protected override void OnClosing(CancelEventArgs e)
            {
                if (!_closeAllowed)
                {
                    e.Cancel = true;
                }
                base.OnClosing(e);
            }

            private void CloseNow()
            {
                // Setting the flag first lets a close from Stop or from the work's end pass
                // OnClosing even while user closes are blocked.
                _closeAllowed = true;
                Close();
            }
        }
    }
}
