/*
 * Keeps a copy of the Front API operation service and logs the module's start and stop through
 * Serilog. Initialize must run before Run, because Run reads the terminal name from that copy.
 */
using Resto.Front.Api;
using Serilog;
using System.Reactive.Disposables;

namespace Plugin.MtsPremium
{
    public static class PluginContext
    {
        public static IOperationService Operations { get; private set; }

        public static void Initialize()
        {
            Operations = Resto.Front.Api.PluginContext.Operations;
        }
    }

    public static class Plugin
    {
        public static void Run(CompositeDisposable subscriptions)
        {
            Log.Information("Module started on terminal {TerminalName}", PluginContext.Operations.GetHostTerminal().Name);
            // Disposing the caller's collection later runs this and logs the release message.
            subscriptions.Add(Disposable.Create(() => Log.Information("Module subscription released")));
        }

        public static void Stop()
        {
            Log.Information("Module stopping");
        }
    }
}
