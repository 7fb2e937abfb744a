/*
 * Runs CloudService against a local python server from the stubs folder, which is started with one
 * account and writes each upload into a temporary folder. Each test starts its own server and
 * kills it afterwards in Dispose.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using BrilaVoBridge;
using Xunit;

namespace WelneVia.Tests
{
    public class CloudServiceTests : IDisposable
    {
        private readonly string _received = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
        private readonly SidexisImage _image = new SidexisImage { FilePath = Path.GetTempFileName() };
        private readonly Process _cloud;
        private readonly CloudService _service;

        public CloudServiceTests()
        {
            // The arguments include the folder where the server puts received files and the one
            // email and password it accepts.
            var start = new ProcessStartInfo("python3", string.Format("{0} 0 {1} dr@practice.example:secret", HelperTests.Stubs + "cloud.py", _received))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            _cloud = Process.Start(start);
            // The stand-in prints its address once it listens.
            var url = _cloud.StandardOutput.ReadLine();
            // The accounts address and the api address both point at the same server.
            _service = new CloudService(url, url, "key", "partner", "sidexis");
            // Gives the upload known content to compare after it lands.
            File.WriteAllBytes(_image.FilePath, new byte[] { 0, 137, 255, 10, 13 });
        }

        public void Dispose()
        {
            _cloud.Kill();
        }

        [Fact]
        public void SignedInUploadLandsByteForByte()
        {
            _service.SignIn("dr@practice.example", "secret");
            // The server's answer must name the uploaded file, and the received copy must match
            // the original byte for byte.
            Assert.Contains(Path.GetFileName(_image.FilePath), _service.UploadImage(_image));
            Assert.Equal(File.ReadAllBytes(_image.FilePath), File.ReadAllBytes(Path.Combine(_received, Path.GetFileName(_image.FilePath))));
        }

        [Fact]
        public void WrongPasswordAndForgedTokenAreRefused()
        {
            // A token set in advance shows that a refused sign-in leaves the stored token
            // untouched and that an upload using it is refused as well.
            SettingsHelper.SetAuthToken("forged");
            Assert.Throws<WebException>(() => _service.SignIn("dr@practice.example", "wrong"));
            Assert.Equal("forged", SettingsHelper.GetAuthToken());
            Assert.Throws<WebException>(() => _service.UploadImage(_image));
        }
    }
}
