// Example host: does iikoFront's part for the plugin (sets the Front API context, loads the
// plugin, unloads it on Enter). It is not iikoFront, and has none of its licence check.
using Resto.Front.Api;
using Resto.Front.Api.Data.Organization;
using System;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            PluginContext.Log = new ConsoleLog();
            if (args.Length == 2)
            {
                PluginContext.Operations = new Host(args[0], args[1]);
            }

            Plugin.EntryPoint plugin = new Plugin.EntryPoint();
            Console.ReadLine();
            plugin.Dispose();
        }
    }

    internal sealed class ConsoleLog : ILog
    {
        public void Info(string message) { Console.WriteLine("INFO " + message); }
        public void Warn(string message) { Console.WriteLine("WARN " + message); }
        public void Error(string message, Exception exception) { Console.WriteLine("ERROR " + message); }
    }

    internal sealed class Host : IOperationService, ITerminal, IRestaurant
    {
        private readonly string restaurantName;

        public Host(string restaurantName, string departmentCode)
        {
            this.restaurantName = restaurantName;
            DepartmentCode = departmentCode;
        }

        public Guid Id { get; } = Guid.NewGuid();
        public string Name => Environment.MachineName;
        string IRestaurant.Name => restaurantName;
        public string DepartmentCode { get; }
        public ITerminal GetHostTerminal() { return this; }
        public IRestaurant GetHostRestaurant() { return this; }
    }
}
