using System.Drawing;
using System.Windows.Forms;
using BrilaVoBridgeControls;

namespace BrilaVoBridge
{
    /// <summary>
    /// The program's icon in the tray and its menu.
    /// </summary>
    public class TrayHelper
    {
        public static readonly TrayHelper Instance = new TrayHelper();

        private NotifyIcon _notifyIcon;

        public CloudService CloudService { get; set; }

        public void ShowTrayIcon()
        {
            _notifyIcon = new NotifyIcon
            {
                Icon = SystemIcons.Application,
                ContextMenuStrip = new ContextMenuStrip(),
                Visible = true
            };
            BuildMenu();

            // The menu is built again so that it takes the texts of the new language.
            SettingsHelper.LanguageChanged += (sender, e) => BuildMenu();
        }

        private void BuildMenu()
        {
            _notifyIcon.Text = SettingsHelper.Localized("bridge");
            var items = _notifyIcon.ContextMenuStrip.Items;
            items.Clear();
            items.Add(SettingsHelper.Localized("account"), null, (sender, e) => new ManageAccountWindow(CloudService).ShowDialog());
            items.Add("English", null, (sender, e) => SettingsHelper.Language = "en");
            items.Add("Deutsch", null, (sender, e) => SettingsHelper.Language = "de");
            items.Add(SettingsHelper.Localized("exit"), null, (sender, e) =>
            {
                // The icon is hidden first, or it stays in the tray until the mouse passes over it.
                _notifyIcon.Visible = false;
                System.Windows.Application.Current.Shutdown();
            });
        }
    }
}
