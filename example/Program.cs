// Does the host's part and no more: it hands the plugin a log and the host's operations, creates the
// plugin and disposes it, as the host does at start and at shutdown.
// Arguments: terminal name, restaurant name, department code; without a restaurant name the host has
// no restaurant.
using System;
using Resto.Front.Api;

PluginContext.Log = new ConsoleLog();
PluginContext.Operations = new HostOperations(args);
new Plugin.EntryPoint().Dispose();
return 0;

internal sealed class ConsoleLog : ILog
{
    public void Info(string message) => Console.WriteLine("INFO " + message);

    public void Warn(string message) => Console.WriteLine("WARN " + message);

    public void Error(string message) => Console.WriteLine("ERROR " + message);

    public void Error(string message, Exception exception) =>
        Console.WriteLine($"ERROR {message} ({exception.GetType().Name})");
}

internal sealed class HostOperations : IOperationService
{
    private readonly Terminal terminal;
    private readonly Restaurant restaurant;

    public HostOperations(string[] args)
    {
        terminal = new Terminal { Id = Guid.NewGuid(), Name = args.Length > 0 ? args[0] : null };
        if (args.Length > 1)
        {
            restaurant = new Restaurant { Name = args[1], DepartmentCode = args.Length > 2 ? args[2] : null };
        }
    }

    public Terminal GetHostTerminal() => terminal;

    public Restaurant GetHostRestaurant() => restaurant;
}
