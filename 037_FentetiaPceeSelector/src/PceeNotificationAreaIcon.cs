using System.Drawing;
using System.Windows.Forms;
using Fentetia.Pcee.Common;
using Fentetia.Pcee.Common.Properties;

namespace Fentetia.Pcee.Selector
{
    /// <summary>
    /// The tray icon: a left click opens the selector; its menu also opens the editor or the demo when
    /// installed, and exits.
    /// </summary>
    public sealed class PceeNotificationAreaIcon : IPceeNotificationAreaIcon
    {
        private readonly NotifyIcon icon;

        public PceeNotificationAreaIcon(MainViewModel model)
        {
            var menu = new ContextMenuStrip();
            menu.Items.Add(Resources.IDS_MENU_OPEN, null, (s, e) => model.OpenSelector());
            if (model.IsEditorInstalled)
                menu.Items.Add(Resources.IDS_MENU_EDITOR, null, (s, e) => model.OpenEditor());
            if (model.IsDemoInstalled)
                menu.Items.Add(Resources.IDS_MENU_DEMO, null, (s, e) => model.PlayDemo());
            menu.Items.Add(Resources.IDS_MENU_EXIT, null, (s, e) => model.Exit());
            icon = new NotifyIcon
            {
                Icon = SystemIcons.Application,
                Text = "Fentetia Digital Plus Home Theater",
                ContextMenuStrip = menu,
                Visible = true
            };
            icon.MouseClick += (s, e) =>
            {
                if (e.Button == MouseButtons.Left)
                    model.OpenSelector();
            };
        }

        public void Dispose()
        {
            icon.Dispose();
        }
    }
}
