/*
 * Starts and stops a front-office plugin. The constructor first sets up a Serilog logger that
 * writes to Sentry and to the host log sink, then initializes MtsPremium.PluginContext,
 * ViewSession and MtsPremium.Plugin in that order. Plugin.Run gets a CompositeDisposable that this
 * class owns. Any startup exception is caught and written to the host log, so the host still gets
 * a constructed plugin. Dispose runs the teardown in reverse order and flushes Serilog near the
 * end.
 */
using Awesome.Iiko.ViewSession;
using Plugin.Extension;
using Resto.Front.Api;
using Resto.Front.Api.Attributes;
using Resto.Front.Api.Data.Organization;
using Sentry.Serilog;
using Serilog;
using System;
using System.Reactive.Disposables;
using System.Runtime.InteropServices;

namespace Plugin
{
    [PluginLicenseModuleId(ProgramModuleId)]
    public sealed class EntryPoint : IFrontPlugin
    {
        private const int ProgramModuleId = 21016318;
        private const string ProgramName = "iiko-mts-premium";
        private const string ProgramType = "plugin";
        private const string ProgramReleaseVersion = "0.3.10";
        private const string ReleaseType = "dev";
        private const string SourceDsn = "https://public-key@sentry.example/1";

        /// <summary>
        /// Filled by MtsPremium.Plugin.Run and disposed only in Dispose, after Plugin.Stop has run.
        /// </summary>
        private readonly CompositeDisposable subscriptions = new CompositeDisposable();

        public EntryPoint()
        {
            try
            {
                // Runs first so that later startup steps log through the configured sinks instead
                // of Serilog's default silent logger.
                InitializeComponents();

                ViewSession.Initialize();

                MtsPremium.Plugin.Run(subscriptions);

                // Logged at Warning because MinimumEventLevel is Warning, so this start message
                // reaches Sentry as an event and not just as a breadcrumb.
                Serilog.Log.Warning("Start project:{ProjectName}, version:{ReleaseVersion}, env:{ReleaseType}",
                                    ProgramName,
                                    ProgramReleaseVersion,
                                    ReleaseType);
            }
            catch (Exception error)
            {
                // Uses the host log, since Serilog may be unconfigured if InitializeLogger itself
                // threw.
                PluginContext.Log.Error(error.Message, error);
            }
        }

        private void InitializeComponents()
        {
            InitializeLogger();

            MtsPremium.PluginContext.Initialize();
        }

        private static void InitializeLogger()
        {
            Serilog.Log.Logger = new LoggerConfiguration()
                                     .Enrich.WithProperty("ProjectName", ProgramName)
                                     .Enrich.WithProperty("SourceName", ProgramType)
                                     .Enrich.WithProperty("ReleaseVersion", ProgramReleaseVersion)
                                     .Enrich.WithProperty("ReleaseType", ReleaseType)
                                     .WriteTo.Sentry(options =>
                                                     {
                                                         options.Dsn = SourceDsn;
                                                         options.SendDefaultPii = true;
                                                         options.StackTraceMode = Sentry.StackTraceMode.Enhanced;
                                                         options.MaxBreadcrumbs = 300;
                                                         options.Environment = ReleaseType;
                                                         options.Release = ProgramReleaseVersion;
                                                         // Information and Warning entries become breadcrumbs
                                                         // (up to 300 are kept), while only Warning and above
                                                         // are sent as Sentry events.
                                                         options.MinimumBreadcrumbLevel = Serilog.Events.LogEventLevel.Information;
                                                         options.MinimumEventLevel = Serilog.Events.LogEventLevel.Warning;

                                                         options.DefaultTags.Add("ProjectName", ProgramName);
                                                         options.DefaultTags.Add("SourceName", ProgramType);
                                                         options.DefaultTags.Add("ReleaseVersion", ProgramReleaseVersion);
                                                         options.DefaultTags.Add("ReleaseType", ReleaseType);

                                                         // Runs inside the configuration callback and queries
                                                         // the host. If the host call throws, CreateLogger
                                                         // fails, Serilog.Log.Logger is left unset, and the
                                                         // constructor's catch handles the error.
                                                         AddIikoTags(options);
                                                     })
                                     .WriteTo.IikoSink()
                                     .CreateLogger();
        }

        private static void AddIikoTags(SentrySerilogOptions options)
        {
            // Tag values are strings, so the terminal Id is converted with ToString.
            ITerminal terminal = PluginContext.Operations.GetHostTerminal();
            options.DefaultTags.Add("TerminalId", terminal.Id.ToString());
            options.DefaultTags.Add("TerminalName", terminal.Name);

            IRestaurant restaurant = PluginContext.Operations.GetHostRestaurant();
            options.DefaultTags.Add("RestaurantName", restaurant.Name);
            options.DefaultTags.Add("DepartmentCode", restaurant.DepartmentCode);
        }

        public void Dispose()
        {
            try
            {
                // An InvalidComObjectException during stop is swallowed without logging. Any other
                // exception is logged, and teardown continues either way.
                MtsPremium.Plugin.Stop();
            }
            catch (InvalidComObjectException) { }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
            }

            // Reached even when Stop throws, because both catch blocks let execution fall through.
            subscriptions?.Dispose();

            try
            {
                ViewSession.Shutdown();
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
            }

            // Flushes buffered Sentry events before unload. The last message goes to the host log
            // because Serilog is closed by this point.
            Serilog.Log.CloseAndFlush();
            PluginContext.Log.Info("Plugin stopped.");
        }
    }
}
