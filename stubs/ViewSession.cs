// Stand-in for the host's WPF view session, which doesn't run here: each call only logs a line.
using Serilog;

namespace Awesome.Iiko.ViewSession
{
    public static class ViewSession
    {
        public static void Initialize()
        {
            Log.Information("View session initialized");
        }

        public static void Shutdown()
        {
            Log.Information("View session shut down");
        }
    }
}
