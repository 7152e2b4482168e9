/*
 * Calls the browser handlers directly through the CefSharp interfaces, using test callbacks. A
 * certificate error must be taken and continued with allow only for the expected issuer. A
 * download must be continued into DownloadHandler.DownloadPath without a dialog. No browser runs,
 * and the handlers get null for the browser arguments.
 */
namespace ValnoLia.Shell.Tests
{
    using System;
    using System.IO;
    using System.Security.Cryptography.X509Certificates;
    using System.Threading.Tasks;
    using CefSharp;
    using ValnoLia.Shell.InteractionServices;
    using ValnoLia.Shell.Services;
    using Xunit;

    public class BrowserHandlerTests
    {
        /// <summary>
        /// Each certificate is base64 DER, and allowed is what the handler must pass to Continue
        /// for it.
        /// </summary>
        [Theory]
        // self-signed certificates issued by CN=Solnelor and by CN=Other
        [InlineData("MIIBIjCByQIUMBwzLVe8EYP39EcWxEKRWxzsl7QwCgYIKoZIzj0EAwIwEzERMA8GA1UEAwwIU29sbmVsb3IwIBcNMjYxMjEzMTgzMTM3WhgPMjEyNjExMTkxODMxMzdaMBMxETAPBgNVBAMMCFNvbG5lbG9yMFkwEwYHKoZIzj0CAQYIKoZIzj0DAQcDQgAEj7VUcBORxAvLMf4EmsqZg0wusQsCvzCgvc0FFQEI4fEzLdtbtX26QkksMK56CI8DGGayceo4bncdE6CJHiNkVjAKBggqhkjOPQQDAgNIADBFAiBTLGHC3zwrLG+k6+5Fdmq2krjyAT3WqkwrKqjd3Kcw8gIhAIoKsQ2hxRTowezR4BM8/NR863hU91qH2QHf/bCcg0X/", true)]
        [InlineData("MIIBHDCBwwIUAgtrUnvte7j0VDPe4nU9sk1CzHwwCgYIKoZIzj0EAwIwEDEOMAwGA1UEAwwFT3RoZXIwIBcNMjYxMjEzMTgzMTM3WhgPMjEyNjExMTkxODMxMzdaMBAxDjAMBgNVBAMMBU90aGVyMFkwEwYHKoZIzj0CAQYIKoZIzj0DAQcDQgAEWVKo4SGxHXqJttXYjWvJ+EdJ+kz3JpZc3I7ZvBT1v/Zvw97nPsBmRq5JGilepVArPS8s3KWvt1VvccSEYP4WMTAKBggqhkjOPQQDAgNIADBFAiEA88d9ImAcLB041+EouHVK2OJwVNaZ1OPU4mrym+CAC1QCIEVHDpswoZyMECjHY5HlYisCkI6R8sJnjJS8jD0kl+dO", false)]
        public async Task CertificateErrorContinuesOnlyForSolnelorIssuer(string certificate, bool allowed)
        {
            var callback = new RequestCallback();
            IRequestHandler handler = new RequestHandlerService();

            // The handler must return true, taking the callback, for both issuers; the allow
            // decision arrives only through Continue.
            Assert.True(handler.OnCertificateError(null, null, CefErrorCode.CertAuthorityInvalid, "https://pos", new SslInfo(certificate), callback));
            // Awaiting the TaskCompletionSource lets the handler continue the callback later. If
            // it never calls Continue, this await does not finish.
            Assert.Equal(allowed, await callback.Allowed.Task);
        }

        [Fact]
        public void DownloadGoesToDownloadPathWithoutDialog()
        {
            var callback = new BeforeDownloadCallback();
            var handler = new DownloadHandler { DownloadPath = Path.GetTempPath() };

            handler.OnBeforeDownload(null, null, new DownloadItem { SuggestedFileName = "receipt.pdf" }, callback);

            // With DownloadPath set to the temp folder, the expected path is that folder joined
            // with the suggested name, such as /tmp/receipt.pdf.
            Assert.Equal(Path.Combine(Path.GetTempPath(), "receipt.pdf"), callback.Path);
            Assert.False(callback.ShowDialog);
        }

        private class SslInfo : ISslInfo
        {
            public SslInfo(string certificate)
            {
                // Bad base64 throws FormatException here, before the handler is reached.
                this.X509Certificate = new X509Certificate2(Convert.FromBase64String(certificate));
            }

            public X509Certificate2 X509Certificate { get; }
        }

        private class RequestCallback : IRequestCallback
        {
            public TaskCompletionSource<bool> Allowed { get; } = new TaskCompletionSource<bool>();

            public bool IsDisposed => false;

            /// <summary>
            /// SetResult throws on a second call, so a handler that continues twice fails the test.
            /// </summary>
            public void Continue(bool allow) => this.Allowed.SetResult(allow);

            public void Dispose()
            {
            }
        }

        private class BeforeDownloadCallback : IBeforeDownloadCallback
        {
            public string Path { get; private set; }

            public bool ShowDialog { get; private set; }

            public bool IsDisposed { get; private set; }

            public void Continue(string downloadPath, bool showDialog)
            {
                this.Path = downloadPath;
                this.ShowDialog = showDialog;
            }

            /// <summary>
            /// Dispose records IsDisposed, but no test checks it.
            /// </summary>
            public void Dispose() => this.IsDisposed = true;
        }
    }
}
