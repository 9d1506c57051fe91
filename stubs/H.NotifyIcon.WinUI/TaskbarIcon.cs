/*
 * Stand-in for the TaskbarIcon control of the H.NotifyIcon.WinUI package, which the registry does
 * not serve: only the members the tray program calls. The served H.NotifyIcon core package does the
 * tray work through TrayIconWithContextMenu: the icon, its tooltip, balloon notifications and a
 * native context menu, rebuilt from the MenuFlyout's visible items at each right-click. A chosen
 * entry runs the flyout item's own Click handlers through its automation peer, which also flips a
 * toggle item. The native menu shows text, check marks and the enabled state, not glyphs or colours.
 */
using System.Windows.Input;
using H.NotifyIcon.Core;
using H.NotifyIcon.EfficiencyMode;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation.Peers;
using Microsoft.UI.Xaml.Controls;

namespace H.NotifyIcon.WinUI;

/// <summary>How the context menu is shown; the native menu serves every mode here.</summary>
public enum ContextMenuMode { ActiveWindow }

public sealed class TaskbarIcon : IDisposable
{
    private readonly TrayIconWithContextMenu _tray = new();
    private System.Drawing.Icon? _icon;

    public TaskbarIcon() => _tray.MessageWindow.MouseEventReceived += OnMouse;

    public string ToolTipText
    {
        get => _tray.ToolTip;
        set => _tray.UpdateToolTip(value);
    }

    /// <summary>The icon shown. A replaced icon stays the caller's to dispose.</summary>
    public System.Drawing.Icon? Icon
    {
        get => _icon;
        set { _icon = value; _tray.UpdateIcon(value?.Handle ?? 0); }
    }

    public MenuFlyout? ContextFlyout { get; set; }
    public ContextMenuMode ContextMenuMode { get; set; }
    /// <summary>Nothing here waits to tell a double click apart, so a left click always acts at once.</summary>
    public bool NoLeftClickDelay { get; set; }
    public ICommand? LeftClickCommand { get; set; }

    /// <summary>
    /// Adds the icon to the taskbar; throws while the taskbar is not ready. It is created on the
    /// calling UI thread (TrayIcon.Create, not TrayIconWithContextMenu's own thread and message loop),
    /// so a failure reaches the caller, and clicks arrive on the UI thread, which may touch the flyout.
    /// </summary>
    public void ForceCreate(bool enablesEfficiencyMode = true)
    {
        if (!_tray.IsCreated) ((TrayIcon)_tray).Create();
        if (enablesEfficiencyMode) EfficiencyModeUtilities.SetEfficiencyMode(true);
    }

    /// <summary>A balloon notification; dropped while the icon is not on the taskbar.</summary>
    public void ShowNotification(string title, string message)
    {
        if (_tray.IsCreated) _tray.ShowNotification(title, message);
    }

    public void Dispose() => _tray.Dispose();

    private void OnMouse(object? sender, MessageWindow.MouseEventReceivedEventArgs e)
    {
        switch (e.MouseEvent)
        {
            case MouseEvent.IconLeftMouseUp:
                if (LeftClickCommand?.CanExecute(null) == true) LeftClickCommand.Execute(null);
                break;
            // Built on the press; the core shows ContextMenu on the release.
            case MouseEvent.IconRightMouseDown:
                _tray.ContextMenu = ContextFlyout is null ? null : Menu(ContextFlyout);
                break;
        }
    }

    private static PopupMenu Menu(MenuFlyout flyout)
    {
        var menu = new PopupMenu();
        foreach (var item in flyout.Items.Where(i => i.Visibility == Visibility.Visible))
        {
            if (item is MenuFlyoutSeparator) menu.Items.Add(new PopupMenuSeparator());
            else if (item is MenuFlyoutItem m)
                menu.Items.Add(new PopupMenuItem(m.Text, (_, _) => new MenuFlyoutItemAutomationPeer(m).Invoke())
                {
                    Enabled = m.IsEnabled,
                    Checked = m is ToggleMenuFlyoutItem { IsChecked: true },
                });
        }
        return menu;
    }
}
