/*
 * Builds the console's list entries in code: title texts, recent-session tiles and agent-machine
 * cards. Each factory first puts together the whole element tree and sets DataContext to the given
 * model. Only then, and only when the model is not null, does it apply the model's values, so a
 * null model still yields a complete but empty element. Visibility, opacity and brush choices all
 * come from UiHelpers. The methods share no state, so they can be called in any order.
 */
using QuareDor.Console.Protocol;
using QuareDor.Console.Services;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Shapes;

namespace QuareDor.Console
{
    public sealed partial class MainWindow : Window
    {
        /// <summary>Title line of a list entry: the text with its tooltip.</summary>
        private static TextBlock CreateTitleText(string title, string toolTip)
        {
            // A null title becomes empty text; the tooltip is set as given, even when null.
            var text = new TextBlock { Text = title ?? string.Empty };
            ToolTipService.SetToolTip(text, toolTip);
            return text;
        }

        /// <summary>Recent view tile for one session. The reconnect button
        /// carries the session's reconnect tag; the notes line only shows
        /// when the session has notes.</summary>
        private static Grid CreateRecentTile(RecentSession session)
        {
            // DataContext is set before the null check, so a null session leaves the tile with a
            // null context.
            var tile = new Grid { DataContext = session };
            var reconnect = new Button();
            var name = new TextBlock();
            var details = new TextBlock();
            var notes = new TextBlock();

            // The name, details and notes lines stack inside the button, so the whole tile is the
            // reconnect target.
            var texts = new StackPanel();
            texts.Children.Add(name);
            texts.Children.Add(details);
            texts.Children.Add(notes);
            reconnect.Content = texts;
            tile.Children.Add(reconnect);

            // With a null session, Tag stays unset and all three lines stay empty.
            if (session == null) return tile;
            reconnect.Tag = session.ReconnectTag;
            name.Text = session.Name ?? string.Empty;
            // Hovering the name shows the machine id rather than repeating the name.
            ToolTipService.SetToolTip(name, session.MachineId);
            details.Text = session.Details ?? string.Empty;
            notes.Text = session.Notes ?? string.Empty;
            // Visibility comes from HasNotes, not from whether Notes is empty, so the two must
            // agree for the line to show sensibly.
            notes.Visibility = UiHelpers.Show(session.HasNotes);
            ToolTipService.SetToolTip(notes, session.NotesToolTip);
            return tile;
        }

        /// <summary>Card for one agent machine: dimmed while offline, disk
        /// gauge when the machine reports a disk, wake button when it can be
        /// woken, and a status dot coloured by online/session state.</summary>
        private static Border CreateAgentCard(AgentInfo agent)
        {
            // As with tiles, the card's tree is complete before the null check, and DataContext
            // may be null.
            var card = new Border { DataContext = agent };
            var cardMenu = new MenuFlyout();
            // Three blank items; no text or handlers are set in this method.
            for (int i = 0; i < 3; i++) cardMenu.Items.Add(new MenuFlyoutItem());
            card.ContextFlyout = cardMenu;

            var layout = new StackPanel { Orientation = Orientation.Horizontal };
            var accent = new Border();
            var body = new StackPanel();
            var diskPanel = new StackPanel();
            var wakeButton = new Button();
            var moreButton = new Button();
            var moreMenu = new MenuFlyout();
            // Seven blank items for the more-actions button; like the card menu, they get no text
            // or handlers here.
            for (int i = 0; i < 7; i++) moreMenu.Items.Add(new MenuFlyoutItem());
            moreButton.Flyout = moreMenu;
            var diskLabel = new TextBlock();
            var diskBar = new ProgressBar();
            var diskText = new TextBlock();
            var helpText = new TextBlock();
            var noteText = new TextBlock();
            var favouriteIcon = new FontIcon();
            var nameText = new TextBlock();
            var warningIcon = new FontIcon();
            var statusDot = new Ellipse();
            var statusText = new TextBlock();
            var statusIcon = new FontIcon();

            // Children are added left to right: favourite marker, name, then warning marker.
            var header = new StackPanel { Orientation = Orientation.Horizontal };
            header.Children.Add(favouriteIcon);
            header.Children.Add(nameText);
            header.Children.Add(warningIcon);

            var status = new StackPanel { Orientation = Orientation.Horizontal };
            status.Children.Add(statusDot);
            status.Children.Add(statusText);
            status.Children.Add(statusIcon);

            diskPanel.Children.Add(diskLabel);
            diskPanel.Children.Add(diskBar);
            diskPanel.Children.Add(diskText);

            var actions = new StackPanel { Orientation = Orientation.Horizontal };
            actions.Children.Add(wakeButton);
            actions.Children.Add(moreButton);

            body.Children.Add(header);
            body.Children.Add(status);
            body.Children.Add(diskPanel);
            body.Children.Add(helpText);
            body.Children.Add(noteText);
            body.Children.Add(actions);

            // The accent border sits to the left of the body in the horizontal layout.
            layout.Children.Add(accent);
            layout.Children.Add(body);
            card.Child = layout;

            // Set before the null check, so even an empty card carries this brush on its warning
            // icon.
            warningIcon.Foreground = UiHelpers.SeverityBrush(3);

            if (agent == null) return card;
            // One value dims both accent and body, and the body holds the wake and more buttons
            // too.
            double dim = UiHelpers.DimUnless(agent.Online);
            accent.Opacity = dim;
            body.Opacity = dim;
            diskPanel.Visibility = UiHelpers.Show(agent.HasDisk);
            wakeButton.Visibility = UiHelpers.Show(agent.CanWake);
            // The brush is set even when the disk panel is hidden.
            diskBar.Foreground = UiHelpers.DiskBrush(agent.DiskPercent);
            helpText.Visibility = UiHelpers.ShowText(agent.Help);
            noteText.Visibility = UiHelpers.ShowText(agent.LocalNote);
            favouriteIcon.Visibility = UiHelpers.Show(agent.IsFavourite);
            warningIcon.Visibility = UiHelpers.Show(agent.HasSecurityWarning);
            // One brush serves both the dot and the status text, so the two always match.
            var statusBrush = UiHelpers.StatusBrush(agent.Online, agent.InSession, agent.Help);
            statusDot.Fill = statusBrush;
            statusText.Foreground = statusBrush;
            return card;
        }
    }
}
