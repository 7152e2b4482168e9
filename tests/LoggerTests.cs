namespace ValnoLia.Shell.Tests
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Reflection;
    using System.Threading;
    using System.Threading.Tasks;
    using Newtonsoft.Json.Linq;
    using ValnoLia.Shell.Constants;
    using ValnoLia.Shell.LoggerHandler;
    using ValnoLia.Shell.Models;
    using ValnoLia.Shell.Services;
    using Xunit;

    /// <summary>Event logging through Serilog's sink to the Elasticsearch stand-in (stubs/elasticsearch).</summary>
    public class LoggerTests
    {
        // this run's events carry their own AccessCode, apart from any left in the sink's buffer
        private static readonly string AccessCode = Guid.NewGuid().ToString("N");

        /// <summary>
        /// Static initializers run in textual order, so StartElasticsearch runs after AccessCode is
        /// set and assigns the elasticsearch field below. Giving that field an initializer would
        /// overwrite the process held there.
        /// </summary>
        private static readonly int Port = StartElasticsearch();

        // the stand-in stops when its standard input, held here, closes with this process
        private static Process elasticsearch;

        /// <summary>
        /// xUnit builds a new instance for each test, so these settings are rewritten and the
        /// logger reinitialized every time. This also restores the RegisterID that one test
        /// removes.
        /// </summary>
        public LoggerTests()
        {
            WmiTests.UseTestWmi();
            DataInteractionService.SaveValue(DataInteractionConstants.UrlToData, $"http://127.0.0.1:{Port}");
            DataInteractionService.SaveValue(DataInteractionConstants.AccessCode, AccessCode);
            DataInteractionService.SaveValue(DataInteractionConstants.LocationID, "L1");
            DataInteractionService.SaveValue(DataInteractionConstants.RegisterID, "R1");
            Logger.InitLogger();
        }

        [Fact]
        public void StartedEventCarriesDeviceVersionAndInitialization()
        {
            // The first Started event is logged with RegisterID set and the second without it. The
            // assertions expect these as one Ok and one Fail event.
            LogStarted();
            DataInteractionService.RemoveValue(DataInteractionConstants.RegisterID);
            LogStarted();

            var started = WaitForEvents(e => (string)e["Event"] == "Started", 2);
            Assert.All(started, e => Assert.Equal("4C4C4544-0042", (string)e["DeviceID"]));
            Assert.All(started, e => Assert.Equal(Assembly.GetEntryAssembly().GetName().Version.ToString(), (string)e["Version"]));
            Assert.Contains(started, e => (string)e["Status"] == "Ok" && e["ErrorCode"].Type == JTokenType.Null);
            // NotInitialized is the first member, so its error code is logged as "0".
            Assert.Contains(started, e => (string)e["Status"] == "Fail" && (string)e["ErrorMessage"] == "NotInitialized"
                && (string)e["ErrorCode"] == ((int)ShellEventStatusCode.NotInitialized).ToString());
        }

        [Fact]
        public void CashAcceptorEventCarriesItsTransaction()
        {
            Logger.LoggerEvent(new CashAcceptorEventModel { Event = "Accepted", Status = "Ok", AppID = "app-7", TransactionID = "tx-42", Amount = "12.50" });

            // Single fails if more than one cash acceptor event with this AccessCode arrives.
            var accepted = WaitForEvents(e => (string)e["Component"] == "CashAcceptor", 1).Single();
            Assert.Equal("app-7", (string)accepted["AppID"]);
            Assert.Equal("tx-42", (string)accepted["TransactionID"]);
            Assert.Equal("12.50", (string)accepted["Amount"]);
        }

        [Fact]
        public void HealthCheckTickLogsShellPrinterNetworkAndApplication()
        {
            // The test WMI must list a printer named NoPaper whose DetectedErrorState is 4, which
            // GetStatusOfPrinter maps to OutOfPaper.
            DataInteractionService.SaveValue(DataInteractionConstants.PrinterName, "NoPaper");
            DataInteractionService.SaveValue(DataInteractionConstants.UrlToLoad, "http://127.0.0.1:8080/pos");
            var listener = new HttpListener();
            // Answers any request under /ping/ on the same host and port as UrlToLoad with an
            // empty response.
            listener.Prefixes.Add("http://127.0.0.1:8080/ping/");
            listener.Start();
            Task.Run(() =>
            {
                while (listener.IsListening)
                {
                    listener.GetContext().Response.Close();
                }
            });
            try
            {
                Logger.CreateHealthCheckStatus(true);
                // At 100 ms, ticks come fast enough for all four components' checks to arrive
                // within the polling window.
                Logger.eventTimerCheck.Interval = 100;

                // At least four HealthCheck events are needed, and together they must cover
                // exactly the four components listed below.
                var checks = WaitForEvents(e => (string)e["Event"] == "HealthCheck", 4);
                Assert.Equal(
                    new[] { "Application", "B2BShell", "Network", "Printer" },
                    checks.Select(e => (string)e["Component"]).Distinct().OrderBy(c => c));
                Assert.Contains(checks, e => (string)e["Component"] == "Printer" && (string)e["PaperStatus"] == "OutOfPaper");
                Assert.Contains(checks, e => (string)e["Component"] == "Application" && (string)e["Status"] == "Ok");

                // a host that does not resolve fails the network and application checks and the tick goes on;
                // one tick, as a slow name lookup would pile up ticks every 100 ms
                Logger.eventTimerCheck.Stop();
                // .invalid is a reserved top-level domain, so the name never resolves.
                DataInteractionService.SaveValue(DataInteractionConstants.UrlToLoad, "http://pos.invalid/pos");
                // With AutoReset false, the restarted timer fires once and stops.
                Logger.eventTimerCheck.AutoReset = false;
                Logger.eventTimerCheck.Start();
                WaitForEvents(e => (string)e["Component"] == "Network" && (string)e["Status"] == "Fail", 1);
                WaitForEvents(e => (string)e["Component"] == "Application" && (string)e["Status"] == "Fail", 1);
            }
            finally
            {
                // Stopping the static timer keeps health checks from running on into later tests.
                Logger.eventTimerCheck.Stop();
                listener.Close();
            }
        }

        private static void LogStarted()
        {
            // as MainWindow logs it
            Logger.LoggerEvent(new B2BShellEventModel
            {
                Event = EventTypeCode.Started.ToString(),
                Version = Assembly.GetEntryAssembly().GetName().Version.ToString(),
            });
        }

        /// <summary>
        /// Polls once a second for up to 60 tries, about a minute. Each poll reads every hit's
        /// _source.fields and keeps the events carrying this run's AccessCode that pass match. The
        /// loop stops as soon as count are found; with count 2, it ends on the first poll that
        /// returns two matches.
        /// </summary>
        private static JObject[] WaitForEvents(Func<JObject, bool> match, int count)
        {
            // The index name comes from the local date in the yyyy.MM.dd pattern.
            var index = $"b2bkiosk.shell-{DateTime.Now:yyyy.MM.dd}";
            var events = new JObject[0];
            for (var tries = 0; tries < 60 && events.Length < count; tries++)
            {
                Thread.Sleep(1000);
                using (var client = new WebClient())
                {
                    events = JObject.Parse(client.DownloadString($"http://127.0.0.1:{Port}/{index}/_search"))["hits"]["hits"]
                        .Select(h => (JObject)h["_source"]["fields"])
                        .Where(e => (string)e["AccessCode"] == AccessCode && match(e))
                        .ToArray();
                }
            }

            // When the minute runs out, the message says how many events matched.
            Assert.True(events.Length >= count, $"{events.Length} of {count} events reached Elasticsearch");
            return events;
        }

        private static int StartElasticsearch()
        {
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            var port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();

            // The script sits four directories above the test assembly, under stubs/elasticsearch,
            // and takes the port as its argument. Standard input is redirected so this process
            // holds the pipe.
            elasticsearch = Process.Start(new ProcessStartInfo(
                "python3",
                $"\"{Path.Combine(Path.GetDirectoryName(typeof(LoggerTests).Assembly.Location), "..", "..", "..", "..", "stubs", "elasticsearch", "server.py")}\" {port}")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
            });
            // A fixed one-second wait gives the server time to start listening before the first
            // test logs.
            Thread.Sleep(1000);
            return port;
        }
    }
}
