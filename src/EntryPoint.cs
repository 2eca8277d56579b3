/*
 * Loads the plugin in the host and unloads it. The constructor configures Serilog to write to
 * Sentry and to the host log, starts ViewSession, then runs SailPlay.Plugin with a shared stack of
 * subscriptions. Dispose works in reverse: it stops SailPlay.Plugin, releases the subscriptions,
 * shuts down ViewSession and flushes Serilog. Each teardown step catches its own exceptions, so
 * one failure does not block the steps after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Awesome.Iiko.ViewSession;
using Plugin.Extensions;
using Resto.Front.Api;
using Resto.Front.Api.Attributes;
using Resto.Front.Api.Attributes.JetBrains;
using Serilog;
using Serilog.Events;

namespace Plugin
{
    [UsedImplicitly]
    [PluginLicenseModuleId(Consts.PluginLicenseModuleId)]
    public sealed class EntryPoint : IFrontPlugin
    {
        /// <summary>
        /// Passed to SailPlay.Plugin.Run; Dispose pops it, so items are disposed in reverse order
        /// of pushing.
        /// </summary>
        private readonly Stack<IDisposable> subscriptions;

        public EntryPoint()
        {
            subscriptions = new Stack<IDisposable>();
            // A failure at any step is only logged, so construction still succeeds and the
            // remaining steps are skipped.
            try
            {
                InitializeComponents();
                ViewSession.Initialize();
                SailPlay.Plugin.Run(subscriptions, Consts.ProjectName, Consts.ReleaseType, Consts.ReleaseVersion);
                // Logged at Warning, which meets Sentry's MinimumEventLevel, so each start is sent
                // as a Sentry event and IikoSink writes it through Warn.
                Log.Warning("Start project:{ProjectName}, version:{ReleaseVersion}, env:{ReleaseType}",
                    Consts.ProjectName, Consts.ReleaseVersion, Consts.ReleaseType);
            }
            catch (Exception e)
            {
                // Uses the host log directly, because Serilog may not be configured if the failure
                // came from InitializeLogger.
                PluginContext.Log.Error(e.Message, e);
            }
        }

        private void InitializeComponents()
        {
            InitializeLogger();
            
            SailPlay.PluginContext.Initialize();
        }

        private static void InitializeLogger()
        {
            // Events go to Sentry and to IikoSink; the enriched properties repeat the Sentry
            // default tags.
            Log.Logger = new LoggerConfiguration()
                .Enrich.WithProperty("ProjectName", Consts.ProjectName)
                .Enrich.WithProperty("SourceName", Consts.SourceName)
                .Enrich.WithProperty("ReleaseVersion", Consts.ReleaseVersion)
                .Enrich.WithProperty("ReleaseType", Consts.ReleaseType)
                .WriteTo.Sentry(options =>
                {
                    options.Dsn = Consts.SentryDsn;
                    options.SendDefaultPii = true;
                    options.StackTraceMode = Sentry.StackTraceMode.Enhanced;
                    options.MaxBreadcrumbs = 100;
                    options.Environment = Consts.ReleaseType;
                    options.Release = Consts.ReleaseVersion;
                    // Information and above are kept as breadcrumbs on later events, and only
                    // Warning and above are sent as events.
                    options.MinimumBreadcrumbLevel = LogEventLevel.Information;
                    options.MinimumEventLevel = LogEventLevel.Warning;
                    options.DefaultTags.Add("ProjectName", Consts.ProjectName);
                    options.DefaultTags.Add("SourceName", Consts.SourceName);
                    options.DefaultTags.Add("ReleaseVersion", Consts.ReleaseVersion);
                    options.DefaultTags.Add("ReleaseType", Consts.ReleaseType);
                    AddIikoTags(options);
                })
                .WriteTo.IikoSink()
                .CreateLogger();
        }

        private static void AddIikoTags(Sentry.Serilog.SentrySerilogOptions options)
        {
            // Reads the terminal and restaurant from the host API; a failure here propagates out
            // of InitializeLogger to the constructor's catch.
            var terminal = PluginContext.Operations.GetHostTerminal();
            options.DefaultTags.Add("TerminalId", terminal.Id.ToString());
            options.DefaultTags.Add("TerminalName", terminal.Name);
            var restaurant = PluginContext.Operations.GetHostRestaurant();
            options.DefaultTags.Add("RestaurantName", restaurant.Name);
            options.DefaultTags.Add("DepartmentCode", restaurant.DepartmentCode);
        }
            
        public void Dispose()
        {
            try
            {
                // Stopped before the subscriptions are released; InvalidComObjectException is
                // ignored here and other errors are logged.
                SailPlay.Plugin.Stop();
            }
            catch (InvalidComObjectException)
            {
                //ignore 
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
            }

            // Each Dispose has its own try, so one failing subscription does not keep the rest on
            // the stack.
            while (subscriptions.Any())
            {
                try
                {
                    subscriptions.Pop().Dispose();
                }
                catch (InvalidComObjectException)
                {
                    //ignore 
                }
                catch (Exception e)
                {
                    PluginContext.Log.Error(e.Message, e);
                }
            }

            try
            {
                ViewSession.Shutdown();
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
            }

            // Flushes pending Serilog events, including Sentry ones, before the final host-log
            // message.
            Log.CloseAndFlush();
            PluginContext.Log.Info("Plugin stopped.");
        }
    }
}
