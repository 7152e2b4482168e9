/*
 * Sends structured events from the shell to an Elasticsearch endpoint through Serilog and runs a
 * repeating health check. InitLogger must run first: until it assigns LogEvent, LoggerEvent
 * returns without writing anything. CreateHealthCheckStatus starts a timer whose handler reports
 * shell, printer, network and application status in turn, each through LoggerEvent. LoggerEvent
 * stamps every model with the stored access, location and register values, then picks a message
 * template by the model's runtime type and passes the fields to it by position. URLs, printer name
 * and interval are read from DataInteractionService at the moment they are needed.
 */
using Autofac;
using AutofacSerilogIntegration;
using B2B.Shell.Printers;
using B2B.Shell.Printers.Models;
using ValnoLia.Shell.Constants;
using ValnoLia.Shell.Models;
using ValnoLia.Shell.Services;
using Serilog;
using Serilog.Formatting.Elasticsearch;
using Serilog.Sinks.Elasticsearch;
using System;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Timers;

namespace ValnoLia.Shell.LoggerHandler
{
    public static class Logger
    {
        /// <summary>
        /// Serilog fills these eight placeholders by position from the arguments. Each branch in
        /// LoggerEvent appends any extra placeholders in the same order as the extra arguments it
        /// passes.
        /// </summary>
        private static string _eventTemplate = "{Component} {Event} {AccessCode} {LocationID} {RegisterID} {Status} {ErrorCode} {ErrorMessage}";

        /// <summary>
        /// Converts the interval setting, which is given in minutes, into the milliseconds the
        /// timer needs.
        /// </summary>
        private const int _millisecondsPerMinute = 60000;

        /// <summary>
        /// Stays null until InitLogger builds the pipeline, and LoggerEvent treats null as "logging
        /// off".
        /// </summary>
        public static ILogger LogEvent { get; private set; } = null;

        /// <summary>
        /// The single health check timer. It is replaced only when CreateHealthCheckStatus is
        /// called with resetHealthCheck set.
        /// </summary>
        public static Timer eventTimerCheck { get; private set; } = null;

        public static void InitLogger()
        {
            // The device ID is saved on every call, even when the logger already exists or no data
            // URL is configured.
            DataInteractionService.SaveValue(DataInteractionConstants.DeviceID, MachineService.GetMachineUUID());
        
            // A second call keeps the existing pipeline instead of rebuilding it.
            if (LogEvent != null)
            {
                return;
            }

            string dataUrl = DataInteractionService.GetValue(DataInteractionConstants.UrlToData);

            // Without a data URL no logger is built, so LogEvent stays null and every later
            // LoggerEvent call is dropped.
            if (string.IsNullOrWhiteSpace(dataUrl))
            {
                return;
            }

            // Events are buffered on disk under ./logs/buffer, with at most 5 buffer files, before
            // being shipped. They are written to one index per day, with the date formatted as
            // year.month.day. Every event carries the machine UUID as DeviceID, and stack traces
            // are kept as a single string.
            Log.Logger = new LoggerConfiguration()
               .Enrich.WithProperty("DeviceID", MachineService.GetMachineUUID())
               .WriteTo.Elasticsearch(
                  new ElasticsearchSinkOptions(
                     new Uri(dataUrl))
                  {
                      BufferBaseFilename = "./logs/buffer",
                      BufferFileCountLimit = 5,
                      IndexFormat = "b2bkiosk.shell-{0:yyyy.MM.dd}",
                      CustomFormatter = new ElasticsearchJsonFormatter(
                     formatStackTraceAsArray: false)
                  })
                .CreateLogger();

            // The Autofac Serilog integration resolves an ILogger backed by the global Log.Logger,
            // so Log.Logger must be assigned above before this runs.
            ContainerBuilder builder = new ContainerBuilder();
            builder.RegisterLogger();
            var container = builder.Build();
            LogEvent = container.Resolve<ILogger>();
        }

        /// <summary>
        /// The interval defaults to 5 minutes. A numeric setting overrides it in minutes; for
        /// example "2" gives 2 × 60000 = 120000 ms. A missing or non-numeric setting keeps the
        /// default. The setting must be a positive number, because Timer.Interval rejects values of
        /// zero or less.
        /// </summary>
        public static void CreateHealthCheckStatus(bool resetHealthCheck = false)
        {
            int checkInterval = 300000; //default time === 300000 or 5 min

            if(int.TryParse(DataInteractionService.GetValue(DataInteractionConstants.CheckEventInterval), out int customInterval)) 
            {
                checkInterval =  customInterval * _millisecondsPerMinute;
            }

            // An existing timer is kept unless a reset is asked for, so repeated calls do not
            // stack timers.
            if (eventTimerCheck != null && !resetHealthCheck)
            {
                return;
            }

            // Stops the old timer before it is replaced, so its schedule does not keep running
            // alongside the new one.
            eventTimerCheck?.Stop();

            eventTimerCheck = new Timer();

            eventTimerCheck.Interval = checkInterval;

            eventTimerCheck.Elapsed += OnHealthCheckEvent;

            // AutoReset makes the check repeat at every interval, and setting Enabled starts it.
            // Elapsed runs on a thread-pool thread.
            eventTimerCheck.AutoReset = true;

            eventTimerCheck.Enabled = true;
        }

        private static void OnHealthCheckEvent(Object sender,
                       ElapsedEventArgs e)
        {
            // All four reports in one check share the HealthCheck event code, so they can be
            // grouped together.
            string eventCode = EventTypeCode.HealthCheck.ToString();

            LoggerEvent(new B2BShellEventModel()
            {
                Event = eventCode
            });

            // A blank printer name setting is passed on as null rather than as an empty string.
            string printerName = null;

            string printerNameValue = DataInteractionService.GetValue(DataInteractionConstants.PrinterName);

            if (!string.IsNullOrWhiteSpace(printerNameValue))
            {
                printerName = printerNameValue;
            }

            PrinterStatusCode printerStatusCode = PrinterIntegration.GetStatusOfPrinter(printerName);


            // Mapping examples: Ok gives Status "Ok" with no error. OutOfPaper gives "Fail",
            // PaperStatus "OutOfPaper", the enum's numeric value as ErrorCode and its name as
            // ErrorMessage. Any other code gives "Fail" with PaperStatus "Ok".
            LoggerEvent(new PrinterEventModel
            {
                Event = eventCode,
                Status = printerStatusCode == PrinterStatusCode.Ok ? "Ok" : "Fail",
                PaperStatus = printerStatusCode == PrinterStatusCode.OutOfPaper ? PrinterStatusCode.OutOfPaper.ToString() : "Ok",
                ErrorCode = printerStatusCode != PrinterStatusCode.Ok ? ((int)printerStatusCode).ToString() : null,
                ErrorMessage = printerStatusCode != PrinterStatusCode.Ok ? printerStatusCode.ToString() : null
            });

            // The network and application checks both use the UrlToLoad setting. The network check
            // pings its host, and the application check requests /ping on its scheme and
            // authority.
            string pingUrl = DataInteractionService.GetValue(DataInteractionConstants.UrlToLoad);

            LoggerEvent(new NetworkEventModel
            {
                Event = eventCode,
                Status = IsNetworkAvailable(pingUrl) ? "Ok" : "Fail"
            });

            string url = DataInteractionService.GetValue(DataInteractionConstants.UrlToLoad);

            LoggerEvent(new ApplicationEventModel
            {
                Event = eventCode,
                Status = IsApplicationAvailable(url) ? "Ok" : "Fail"
            });
        }

        public static bool IsApplicationAvailable(string url)
        {
            var uri = new Uri(url);
            var pingUrl = $"{uri.Scheme}://{uri.Authority}/ping";

            try
            {
                using (var client = new HttpClient())
                {
                    // Blocks on the request. A non-success status returns false, and any
                    // exception, such as a DNS or connection failure, is caught below and also
                    // returns false.
                    return client.GetAsync(pingUrl).Result.IsSuccessStatusCode;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Sends an ICMP echo to the URL's host only, so a reachable host with a stopped web server
        /// still counts as available.
        /// </summary>
        public static bool IsNetworkAvailable(string url)
        {
            try
            {
                using (Ping ping = new Ping())
                {
                    // The Uri is parsed inside the try, so a null or malformed url returns false
                    // here instead of throwing.
                    PingReply pingreply = ping.Send(new Uri(url).Host);

                    return pingreply.Status == IPStatus.Success;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Any AccessCode, LocationID or RegisterID the caller set is overwritten from stored
        /// settings. A model whose type matches none of the branches below is filled in but not
        /// written.
        /// </summary>
        public static void LoggerEvent(CommonEventModel commonLogModel)
        {
            if(LogEvent == null)
            {
                return;
            }

            commonLogModel.AccessCode = DataInteractionService.GetValue(DataInteractionConstants.AccessCode);
            commonLogModel.LocationID = DataInteractionService.GetValue(DataInteractionConstants.LocationID);
            commonLogModel.RegisterID = DataInteractionService.GetValue(DataInteractionConstants.RegisterID);

  
            string eventTemplateConfigMessage = _eventTemplate;
         
            if(commonLogModel is B2BShellEventModel)
            {
                // The version comes from the entry assembly, not from this library. The
                // {Configuration} placeholder is filled with all stored values rather than the
                // model's Configuration property.
                commonLogModel.Version = Assembly.GetEntryAssembly().GetName().Version.ToString();
                eventTemplateConfigMessage += " {Configuration} {Version}";

                // Status is always decided here, replacing any value the caller set. If any of the
                // three IDs is blank, the shell counts as not initialized and the event is marked
                // Fail with the NotInitialized code and name.
                if(string.IsNullOrWhiteSpace(commonLogModel.AccessCode) || string.IsNullOrWhiteSpace(commonLogModel.LocationID) || string.IsNullOrWhiteSpace(commonLogModel.RegisterID))
                {
                    commonLogModel.ErrorCode = ((int)ShellEventStatusCode.NotInitialized).ToString();
                    commonLogModel.ErrorMessage = ShellEventStatusCode.NotInitialized.ToString();
                    commonLogModel.Status = "Fail";
                }
                else
                {
                    commonLogModel.Status = "Ok";
                }

                LogEvent?.Information(eventTemplateConfigMessage,
                                      commonLogModel.Component,
                                      commonLogModel.Event,
                                      commonLogModel.AccessCode,
                                      commonLogModel.LocationID,
                                      commonLogModel.RegisterID,
                                      commonLogModel.Status,
                                      commonLogModel.ErrorCode,
                                      commonLogModel.ErrorMessage,
                                      DataInteractionService.GetAllValues(),
                                      commonLogModel.Version
                                     );
            }

            if (commonLogModel is PrinterEventModel)
            {
                // Adds PaperStatus as a ninth placeholder, matching the ninth argument passed
                // below.
                eventTemplateConfigMessage += " {PaperStatus}";

                LogEvent?.Information(eventTemplateConfigMessage,
                                      commonLogModel.Component,
                                      commonLogModel.Event,
                                      commonLogModel.AccessCode,
                                      commonLogModel.LocationID,
                                      commonLogModel.RegisterID,
                                      commonLogModel.Status,
                                      commonLogModel.ErrorCode,
                                      commonLogModel.ErrorMessage,
                                      (commonLogModel as PrinterEventModel).PaperStatus
                                     );
            }

            if (commonLogModel is CashAcceptorEventModel) 
            {
                // Adds three placeholders for the cash acceptor fields, passed in the same order.
                eventTemplateConfigMessage += " {AppID} {TransactionID} {Amount}";

                LogEvent?.Information(eventTemplateConfigMessage,
                                      commonLogModel.Component,
                                      commonLogModel.Event,
                                      commonLogModel.AccessCode,
                                      commonLogModel.LocationID,
                                      commonLogModel.RegisterID,
                                      commonLogModel.Status,
                                      commonLogModel.ErrorCode,
                                      commonLogModel.ErrorMessage,
                                      (commonLogModel as CashAcceptorEventModel).AppID,
                                      (commonLogModel as CashAcceptorEventModel).TransactionID,
                                      (commonLogModel as CashAcceptorEventModel).Amount
                                     );
            }

            if (commonLogModel is NetworkEventModel)
            {
                // Network and application events use only the base eight-field template.
                LogEvent?.Information(eventTemplateConfigMessage,
                                      commonLogModel.Component,
                                      commonLogModel.Event,
                                      commonLogModel.AccessCode,
                                      commonLogModel.LocationID,
                                      commonLogModel.RegisterID,
                                      commonLogModel.Status,
                                      commonLogModel.ErrorCode,
                                      commonLogModel.ErrorMessage
                                     );
            }
            if (commonLogModel is ApplicationEventModel)
            {
                LogEvent?.Information(eventTemplateConfigMessage,
                                      commonLogModel.Component,
                                      commonLogModel.Event,
                                      commonLogModel.AccessCode,
                                      commonLogModel.LocationID,
                                      commonLogModel.RegisterID,
                                      commonLogModel.Status,
                                      commonLogModel.ErrorCode,
                                      commonLogModel.ErrorMessage
                                     );
            }
        }
    }
}
