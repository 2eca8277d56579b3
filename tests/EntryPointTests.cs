/*
 * Runs the plugin's EntryPoint through start and stop while the test class stands in for the host,
 * recording each host log call as a Line. Creating an EntryPoint starts the plugin and disposing
 * it stops it. The tests check which lines reach the host log, how the Iiko sink maps Serilog
 * levels and formats values, what Sentry receives, and that a failed start is logged while stop
 * still runs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Plugin.Extensions;
using Resto.Front.Api;
using Sentry;
using Serilog;
using Xunit;

namespace Plugin.Tests
{
    /// <summary>
    /// The test plays the host: it is the plugin's log and operations. The tests share static state
    /// (PluginContext, Log.Logger, the Sentry SDK), so they stay in this one class.
    /// </summary>
    public class EntryPointTests : ILog, IOperationService
    {
        /// <summary>
        /// Being a record, two Lines with the same level, message and exception are equal, so the
        /// assertions build expected Lines and compare them with the recorded ones; the
        /// one-argument log calls leave Exception null.
        /// </summary>
        private record Line(string Level, string Message, Exception Exception = null);

        private readonly List<Line> lines = new List<Line>();
        private readonly Terminal terminal = new Terminal { Id = Guid.NewGuid(), Name = "Front 1" };
        /// <summary>
        /// Not readonly so that FailedStartIsLoggedAndStopStillRuns can set it to null and give the
        /// host no restaurant.
        /// </summary>
        private Restaurant restaurant = new Restaurant { Name = "Cafe on Main", DepartmentCode = "D-042" };

        public EntryPointTests()
        {
            // xUnit builds a new instance for each test, so each test points the static context at
            // its own empty lines list.
            PluginContext.Log = this;
            PluginContext.Operations = this;
        }

        [Fact]
        public void StartLogsItsWarningAndNoError()
        {
            using (new EntryPoint())
            {
                Assert.DoesNotContain(lines, line => line.Level == "Error");
                Assert.Contains(new Line("Warn", "Start project:\"iiko-sailplay\", version:\"10.9.10\", env:\"dev\""), lines);
            }
        }

        [Fact]
        public void StopReleasesTheIntegrationAndTheLogger()
        {
            new EntryPoint().Dispose();

            Assert.Contains(new Line("Info", "Integration subscription released"), lines);
            Assert.Contains(new Line("Info", "Integration stopped"), lines);
            Assert.Equal(new Line("Info", "Plugin stopped."), lines.Last());
            // The test expects the stop line to stay last after this warning, which means that
            // after Dispose the static Serilog logger no longer writes to the host log.
            Log.Warning("After stop");
            Assert.Equal(new Line("Info", "Plugin stopped."), lines.Last());
        }

        [Fact]
        public void IikoSinkRoutesEachLevelToTheHostLog()
        {
            var exception = new InvalidOperationException("Failed");
            using (var logger = new LoggerConfiguration().MinimumLevel.Verbose()
                .WriteTo.IikoSink(CultureInfo.GetCultureInfo("de-DE")).CreateLogger())
            {
                // With the de-DE culture, 1.5 renders as 1,5, and the exception is expected to
                // reach the two-argument Error.
                logger.Error(exception, "Error {Value}", 1.5);
                logger.Error("Error");
                logger.Information("Information");
                logger.Debug("Debug");
                logger.Fatal("Fatal");
            }

            // The expected mapping is that Error stays Error, Information becomes Info, and both
            // Debug and Fatal arrive as Warn.
            Assert.Equal(new[]
            {
                new Line("Error", "Error 1,5", exception), new Line("Error", "Error"),
                new Line("Info", "Information"), new Line("Warn", "Debug"), new Line("Warn", "Fatal")
            }, lines);
        }

        [Fact]
        public void SentryGetsWarningsAsEventsWithHostTagsAndInformationAsBreadcrumbs()
        {
            var events = new List<SentryEvent>();
            using (new EntryPoint())
            {
                // The processor sees only captured events, not breadcrumbs, so the information
                // line should show up only inside the warning event's breadcrumbs.
                SentrySdk.ConfigureScope(scope => scope.AddEventProcessor(sentryEvent =>
                {
                    events.Add(sentryEvent);
                    return sentryEvent;
                }));
                Log.Information("Breadcrumb");
                Log.Warning("Event");
            }

            var captured = Assert.Single(events);
            Assert.Equal("Event", captured.Message.Message);
            Assert.Equal(SentryLevel.Warning, captured.Level);
            Assert.Equal(("dev", "10.9.10"), (captured.Environment, captured.Release));
            Assert.Equal("Front 1", captured.Tags["TerminalName"]);
            Assert.Equal(terminal.Id.ToString(), captured.Tags["TerminalId"]);
            Assert.Equal("Cafe on Main", captured.Tags["RestaurantName"]);
            Assert.Equal("D-042", captured.Tags["DepartmentCode"]);
            Assert.Contains(captured.Breadcrumbs, breadcrumb => breadcrumb.Message == "Breadcrumb");
        }

        [Fact]
        public void FailedStartIsLoggedAndStopStillRuns()
        {
            // GetHostRestaurant then returns null, and the test expects one Error line whose
            // exception is a NullReferenceException and whose message is that exception's message.
            restaurant = null;
            using (new EntryPoint())
            {
                var error = Assert.Single(lines, line => line.Level == "Error");
                Assert.IsType<NullReferenceException>(error.Exception);
                Assert.Equal(error.Exception.Message, error.Message);
            }

            Assert.Equal(new Line("Info", "Plugin stopped."), lines.Last());
        }

        void ILog.Info(string message) => lines.Add(new Line("Info", message));

        void ILog.Warn(string message) => lines.Add(new Line("Warn", message));

        void ILog.Error(string message) => lines.Add(new Line("Error", message));

        void ILog.Error(string message, Exception exception) => lines.Add(new Line("Error", message, exception));

        Terminal IOperationService.GetHostTerminal() => terminal;

        Restaurant IOperationService.GetHostRestaurant() => restaurant;
    }
}
