/*
 * Hosts a web portal inside a maximized WinForms window built around a WebView2 control. Main
 * opens one window. Its constructor sets up the form and the control, but the browser engine is
 * only created once the window is first shown; the settings are then applied and the start address
 * is loaded. Any page that asks for a new window gets another instance of this same form, which
 * uses the same user data folder. Reload, back and forward shortcuts are handled at form level.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;

internal static class GeekAppProgram
{
    [STAThread]
    private static void Main()
    {
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
        // Closing this first window ends the message loop, which closes any child windows opened
        // from it.
        Application.Run(new GeekWindow("https://portal.example/user/"));
    }
}

internal sealed class GeekWindow : Form
{
    private readonly WebView2 webView;
    private readonly string initialUrl;

    internal GeekWindow(string url)
    {
        initialUrl = url;
        Text = "极客生产销售数字化管理系统";
        StartPosition = FormStartPosition.CenterScreen;
        WindowState = FormWindowState.Maximized;
        Width = 1280;
        Height = 820;
        MinimumSize = new Size(800, 600);
        // Sends key presses to OnKeyDown before the focused control sees them.
        KeyPreview = true;

        var icon = Icon.ExtractAssociatedIcon(Application.ExecutablePath);
        if (icon != null)
        {
            Icon = icon;
        }

        webView = new WebView2();
        webView.Dock = DockStyle.Fill;
        // This must be set before the engine is created in OnShown. Every window uses this same
        // folder.
        webView.CreationProperties = new CoreWebView2CreationProperties
        {
            UserDataFolder = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "极客生产销售数字化管理系统",
                "WebView2")
        };
        Controls.Add(webView);

        Shown += OnShown;
        KeyDown += OnKeyDown;
    }

    private async void OnShown(object sender, EventArgs e)
    {
        // Unsubscribing first means the engine is only initialized once, however often the window
        // is shown.
        Shown -= OnShown;
        try
        {
            await webView.EnsureCoreWebView2Async(null);
            webView.CoreWebView2.Settings.AreDefaultContextMenusEnabled = true;
            webView.CoreWebView2.Settings.AreDevToolsEnabled = false;
            webView.CoreWebView2.Settings.IsStatusBarEnabled = false;
            webView.CoreWebView2.NewWindowRequested += OnNewWindowRequested;
            webView.CoreWebView2.Navigate(initialUrl);
        }
        catch (Exception ex)
        {
            MessageBox.Show(this, "极客启动失败。\r\n\r\n" + ex.Message, "极客", MessageBoxButtons.OK, MessageBoxIcon.Error);
            // Closes this window after a failed start. If it is the first window, the application
            // exits.
            Close();
        }
    }

    private void OnNewWindowRequested(object sender, CoreWebView2NewWindowRequestedEventArgs e)
    {
        // Stops WebView2 from opening its own popup, so the address opens in a new GeekWindow
        // instead.
        e.Handled = true;
        var childWindow = new GeekWindow(e.Uri);
        childWindow.Show();
    }

    private void OnKeyDown(object sender, KeyEventArgs e)
    {
        // CoreWebView2 stays null until initialization finishes, so Ctrl+R does nothing before
        // then.
        if (e.Control && e.KeyCode == Keys.R && webView.CoreWebView2 != null)
        {
            webView.Reload();
            e.SuppressKeyPress = true;
            return;
        }

        if (e.Alt && e.KeyCode == Keys.Left && webView.CanGoBack)
        {
            webView.GoBack();
            e.SuppressKeyPress = true;
            return;
        }

        if (e.Alt && e.KeyCode == Keys.Right && webView.CanGoForward)
        {
            webView.GoForward();
            e.SuppressKeyPress = true;
        }
    }
}
