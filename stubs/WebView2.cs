// Stand-in for the WebView2 runtime (Windows only): shows the address in place of the page.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Microsoft.Web.WebView2.Core
{
    public class CoreWebView2CreationProperties
    {
        public string UserDataFolder { get; set; }
    }

    public class CoreWebView2Settings
    {
        /// <summary>
        /// Context menus and the status bar default to false here, while the real settings default
        /// both to true.
        /// </summary>
        public bool AreDefaultContextMenusEnabled { get; set; }
        public bool AreDevToolsEnabled { get; set; } = true;
        public bool IsStatusBarEnabled { get; set; }
    }

    public class CoreWebView2NewWindowRequestedEventArgs : EventArgs
    {
        public string Uri { get; set; }
        public bool Handled { get; set; }
    }

    public class CoreWebView2
    {
        internal readonly List<string> History = new List<string>();
        internal int Current = -1;
        internal Control View;

        public CoreWebView2Settings Settings { get; } = new CoreWebView2Settings();

        public event EventHandler<CoreWebView2NewWindowRequestedEventArgs> NewWindowRequested;

        public void Navigate(string uri)
        {
            History.RemoveRange(Current + 1, History.Count - Current - 1);
            History.Add(uri);
            MoveTo(History.Count - 1);
        }

        internal void MoveTo(int index)
        {
            Current = index;
            View.Text = History[index];
        }

        public bool OpenWindow(string uri)
        {
            var args = new CoreWebView2NewWindowRequestedEventArgs { Uri = uri };
            NewWindowRequested?.Invoke(this, args);
            return args.Handled;
        }
    }
}

namespace Microsoft.Web.WebView2.WinForms
{
    using Microsoft.Web.WebView2.Core;

    public class WebView2 : Label
    {
        public CoreWebView2CreationProperties CreationProperties { get; set; }
        public CoreWebView2 CoreWebView2 { get; private set; }
        public bool CanGoBack => CoreWebView2?.Current > 0;
        public bool CanGoForward => CoreWebView2?.Current < CoreWebView2?.History.Count - 1;

        /// <summary>
        /// Ignores environment and completes at once, unlike the real asynchronous start of the
        /// browser process; it only creates the data folder and a new CoreWebView2.
        /// </summary>
        public Task EnsureCoreWebView2Async(object environment)
        {
            Directory.CreateDirectory(CreationProperties.UserDataFolder);
            CoreWebView2 = new CoreWebView2 { View = this };
            return Task.CompletedTask;
        }

        public void Reload() => CoreWebView2.MoveTo(CoreWebView2.Current);

        public void GoBack() => CoreWebView2.MoveTo(CoreWebView2.Current - 1);

        public void GoForward() => CoreWebView2.MoveTo(CoreWebView2.Current + 1);
    }
}
