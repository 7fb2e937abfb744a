/*
 * A modal dialog that previews one exported image, shows its file name and, when the upload button
 * is pressed, sends the image through the shared CloudService. Success closes the window with
 * DialogResult true; an error is logged and reported, and the window stays open for another try.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using BrilaVoBridge;

namespace BrilaVoBridgeControls
{
    /// <summary>
    /// Shows an image that Sidexis exported and uploads it to the cloud.
    /// </summary>
    public partial class UploadImageWindow : Window
    {
        private readonly CloudService _cloudService;
        private readonly SidexisImage _image;

        public UploadImageWindow(CloudService cloudService, SidexisImage image)
        {
            InitializeComponent();
            _cloudService = cloudService;
            _image = image;

            Title = SettingsHelper.Localized("bridge");
            FileNameText.Text = Path.GetFileName(image.FilePath);
            UploadButton.Content = SettingsHelper.Localized("upload");
            CancelButton.Content = SettingsHelper.Localized("cancel");
            PreviewImage.Source = new BitmapImage(new Uri(image.FilePath));
        }

        private void UploadButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The server's answer is discarded; success means only that no exception was
                // thrown.
                _cloudService.UploadImage(_image);
                DialogResult = true;
            }
            catch (Exception ex)
            {
                LogHelper.LogMessageWithDate(string.Format("Error: \n{0}", ex));
                MessageBox.Show(this, SettingsHelper.Localized("uploadFailed"), Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
