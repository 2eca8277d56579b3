// Stand-in for the integration core, a library outside this repository: it checks the order of the
// calls the plugin makes and logs each of them, and does no integration work.
using System;
using System.Collections.Generic;
using Serilog;

namespace SailPlay
{
    public static class PluginContext
    {
        internal static bool IsReady { get; private set; }

        public static void Initialize()
        {
            IsReady = true;
        }
    }

    public static class Plugin
    {
        private static bool running;

        public static void Run(Stack<IDisposable> subscriptions, string projectName, string releaseType,
            string releaseVersion)
        {
            if (!PluginContext.IsReady)
            {
                throw new InvalidOperationException("The plugin context is not initialized.");
            }

            Log.Information("Integration started: {ProjectName} {ReleaseVersion} {ReleaseType}",
                projectName, releaseVersion, releaseType);
            subscriptions.Push(new Subscription());
            running = true;
        }

        public static void Stop()
        {
            if (!running)
            {
                return;
            }

            running = false;
            Log.Information("Integration stopped");
        }

        private sealed class Subscription : IDisposable
        {
            public void Dispose()
            {
                Log.Information("Integration subscription released");
            }
        }
    }
}
