/*
 * Integration tests for the 002_Algebra service over HTTP. AlgebraHost, an xUnit class fixture,
 * starts the host script once for the whole class, polls Sum/0/0 until it answers, and kills the
 * process on disposal. The tests call the fixed URL with their own WebClient.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using Xunit;

namespace Tests
{
    // Starts 002_Algebra/host.sh as the README does, and stops it by its PID.
    public class AlgebraHost : IDisposable
    {
        public const string Url = "http://127.0.0.1:8091/Fundamentals/";
        private readonly Process host;

        public AlgebraHost()
        {
            host = Process.Start("bash", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../002_Algebra/host.sh"));
            // The host is polled up to 150 times, 200 ms apart, for about 30 seconds. If it never
            // answers, the constructor returns anyway and the tests fail on their own requests.
            for (int i = 0; i < 150; i++)
            {
                try
                {
                    new WebClient().DownloadString(Url + "Sum/0/0");
                    return;
                }
                catch (WebException)
                {
                    Thread.Sleep(200);
                }
            }
        }

        public void Dispose()
        {
            // This kills the bash process started above, by its PID.
            Process.Start("kill", host.Id.ToString()).WaitForExit();
        }
    }

    public class AlgebraTests : IClassFixture<AlgebraHost>
    {
        private readonly WebClient client = new WebClient();

        [Fact]
        public void SumAnswersTheSumOfTheTwoPathValues()
        {
            Assert.Contains(">5.5</double>", client.DownloadString(AlgebraHost.Url + "Sum/2/3.5"));
        }

        [Fact]
        public void CreateRectangleAnswersTheRawPathText()
        {
            // UploadString with "" posts an empty body. The reply holds "04", not 4, showing the
            // path segments are echoed as text rather than parsed.
            Assert.Contains("<X>04</X><Y>x</Y>", client.UploadString(AlgebraHost.Url + "Create/Rectangle/04/x", ""));
        }

        [Fact]
        public void SumOfTextAnswersAFaultAndTheServerGoesOn()
        {
            WebException e = Assert.Throws<WebException>(() => client.DownloadString(AlgebraHost.Url + "Sum/abc/1"));
            // A non-numeric value gives HTTP 500. The next request proves the host is still
            // serving.
            Assert.Equal(HttpStatusCode.InternalServerError, ((HttpWebResponse)e.Response).StatusCode);
            Assert.Contains(">2</double>", client.DownloadString(AlgebraHost.Url + "Sum/1/1"));
        }
    }
}
