/*
 * The tray program's rules that run without WinUI: which badge the tray icon shows, and how the
 * agent's branding object becomes the Brand the windows paint with.
 */
using System.Text.Json.Nodes;
using QuareDor.Client.Services;
using Xunit;
using Badge = QuareDor.Client.Services.TrayIcons.Badge;

namespace QuareDor.Tests;

public class TrayRulesTests
{
    [Fact]
    public void Badge_request_and_session_come_before_update_and_connection()
    {
        // Arguments: update running, consent visible, in session, screen shared, secure desktop, connected.
        Assert.Equal(Badge.Asking, TrayIcons.Pick(true, true, true, true, true, false));
        Assert.Equal(Badge.SecureDesktop, TrayIcons.Pick(true, false, true, true, true, true));
        Assert.Equal(Badge.Session, TrayIcons.Pick(true, false, true, true, false, true));
        Assert.Equal(Badge.FilesSession, TrayIcons.Pick(false, false, true, false, false, true));
        Assert.Equal(Badge.Updating, TrayIcons.Pick(true, false, false, true, false, false));
        Assert.Equal(Badge.Offline, TrayIcons.Pick(false, false, false, true, false, false));
        Assert.Equal(Badge.None, TrayIcons.Pick(false, false, false, true, false, true));
    }

    [Fact]
    public void Brand_from_agent_branding_keeps_stock_values_for_bad_ones()
    {
        var b = Brand.Resolve(JsonNode.Parse("""
            {"productName":"Acme Help","companyName":"Acme","primaryColor":"#102030","accentColor":"teal",
             "logoPng":"iVBORw0=","supportUrl":"https://help.example","supportText":7}
            """));
        var stock = Brand.Resolve(null);

        Assert.Equal(("Acme Help", "Acme", "https://help.example"), (b.ProductName, b.CompanyName, b.SupportUrl));
        Assert.Null(b.SupportText);
        Assert.Equal((0x10, 0x20, 0x30), (b.Primary.R, b.Primary.G, b.Primary.B));
        Assert.Equal(stock.Accent, b.Accent);
        Assert.Equal(Convert.FromBase64String("iVBORw0="), b.LogoPng);
        Assert.Equal(("QuareDor", 0), (stock.ProductName, stock.LogoPng.Length));
    }
}
