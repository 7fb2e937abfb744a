/*
 * A modal sign-in dialog whose labels are set from the current language when it opens. The sign-in
 * button passes the typed email and password to the shared CloudService, but empty fields are
 * refused before any request is sent. On success, DialogResult closes the window with true; on
 * failure, the exception is logged and a localized message is shown.
 */
using System;
using System.Windows;
using BrilaVoBridge;

namespace BrilaVoBridgeControls
{
    /// <summary>
    /// Signs the practice in to the cloud; DialogResult is true once the sign-in succeeded.
    /// </summary>
    public partial class ManageAccountWindow : Window
    {
        private readonly CloudService _cloudService;

        public ManageAccountWindow(CloudService cloudService)
        {
            InitializeComponent();
            _cloudService = cloudService;

            Title = SettingsHelper.Localized("bridge");
            EmailLabel.Text = SettingsHelper.Localized("email");
            PasswordLabel.Text = SettingsHelper.Localized("password");
            SignInButton.Content = SettingsHelper.Localized("signIn");
            CancelButton.Content = SettingsHelper.Localized("cancel");
        }

        private void SignInButton_Click(object sender, RoutedEventArgs e)
        {
            // The email must contain non-space text, but the password is only checked for
            // emptiness, so a password made of spaces is still sent.
            if (string.IsNullOrWhiteSpace(EmailBox.Text) || string.IsNullOrEmpty(PasswordBox.Password))
            {
                MessageBox.Show(this, SettingsHelper.Localized("emptyFields"), Title, MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            try
            {
                _cloudService.SignIn(EmailBox.Text, PasswordBox.Password);
                // Setting DialogResult closes the window that ShowDialog opened and makes
                // ShowDialog return true.
                DialogResult = true;
            }
            catch (Exception ex)
            {
                // The window stays open so the user can correct the entries and try again.
                LogHelper.LogMessageWithDate(string.Format("Error: \n{0}", ex));
                MessageBox.Show(this, SettingsHelper.Localized("signInFailed"), Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
