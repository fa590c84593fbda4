/*
 * xUnit tests that drive GeekWindow through the WebView2 stub, where the view's Text shows the
 * current address. Each test opens a window, reads its private webView field by reflection and
 * sends keys straight to the protected OnKeyDown. Windows stay open, so Application.OpenForms
 * collects them across tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Web.WebView2.WinForms;
using Xunit;

public class GeekWindowTests
{
    private const string Portal = "https://portal.example/user/";
    private const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Instance;

    private static GeekWindow Open(string url)
    {
        var window = new GeekWindow(url);
        window.Show();
        // DoEvents runs any messages queued by Show before the test inspects the window.
        Application.DoEvents();
        return window;
    }

    private static WebView2 WebViewOf(GeekWindow window) =>
        (WebView2)typeof(GeekWindow).GetField("webView", Hidden).GetValue(window);

    /// <summary>
    /// Skips normal key dispatch and returns whether the handler set SuppressKeyPress, which tells
    /// whether the window claimed the key.
    /// </summary>
    private static bool Press(GeekWindow window, Keys keys)
    {
        var args = new KeyEventArgs(keys);
        typeof(Control).GetMethod("OnKeyDown", Hidden).Invoke(window, new object[] { args });
        return args.SuppressKeyPress;
    }

    [Fact]
    public void StartShowsThePortalWithItsProfile()
    {
        var webView = WebViewOf(Open(Portal));
        Assert.Equal("极客生产销售数字化管理系统", webView.Parent.Text);
        Assert.Equal(Portal, webView.Text);
        Assert.False(webView.CoreWebView2.Settings.AreDevToolsEnabled);
        Assert.True(Directory.Exists(webView.CreationProperties.UserDataFolder));
    }

    [Fact]
    public void StartFailureShowsTheMessageAndClosesTheWindow()
    {
        // A temporary file, not a folder, becomes the data root, which this test expects to make
        // start-up fail; the variable is cleared afterwards.
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.GetTempFileName());
        var boxShown = false;
        // Polls every 200 ms for a form titled 极客, records it and closes it, so a blocking message
        // box cannot stall Open.
        var timer = new Timer { Interval = 200, Enabled = true };
        timer.Tick += (sender, e) =>
        {
            var box = Application.OpenForms.Cast<Form>().FirstOrDefault(form => form.Text == "极客");
            boxShown |= box != null;
            box?.Close();
        };
        var window = Open(Portal);
        timer.Dispose();
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
        Assert.True(boxShown);
        Assert.True(window.IsDisposed);
    }

    [Fact]
    public void PopUpOpensAnotherShellWindow()
    {
        var popUp = "https://portal.example/popup/";
        Assert.True(WebViewOf(Open(Portal)).CoreWebView2.OpenWindow(popUp));
        Application.DoEvents();
        Assert.Contains(Application.OpenForms.OfType<GeekWindow>(), window => WebViewOf(window).Text == popUp);
    }

    [Fact]
    public void ControlRReloadsOnceTheWebViewIsReady()
    {
        var window = new GeekWindow(Portal);
        // Before Show the view is not ready, so Ctrl+R must go unhandled.
        Assert.False(Press(window, Keys.Control | Keys.R));
        window.Show();
        Application.DoEvents();
        var webView = WebViewOf(window);
        // Clearing Text shows that the reload rewrote the address.
        webView.Text = "";
        Assert.True(Press(window, Keys.Control | Keys.R));
        Assert.Equal(Portal, webView.Text);
    }

    [Fact]
    public void AltArrowsGoBackAndForward()
    {
        var window = Open(Portal);
        var webView = WebViewOf(window);
        webView.CoreWebView2.Navigate("https://portal.example/order/");
        Assert.True(Press(window, Keys.Alt | Keys.Left));
        Assert.Equal(Portal, webView.Text);
        // At the first history entry Alt+Left goes unhandled, as Alt+Right does at the last.
        Assert.False(Press(window, Keys.Alt | Keys.Left));
        Assert.True(Press(window, Keys.Alt | Keys.Right));
        Assert.Equal("https://portal.example/order/", webView.Text);
        Assert.False(Press(window, Keys.Alt | Keys.Right));
    }
}
