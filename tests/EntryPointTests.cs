/*
 * Loads and unloads the plugin's EntryPoint against an in-memory host. Each test first puts a
 * recording log and an operation service into the static Front API PluginContext, builds
 * EntryPoint to load and disposes it to unload, then checks the recorded lines. One test covers a
 * normal load, where a Serilog error must reach the Front log and shutdown messages arrive in
 * order. The other test passes no operation service and expects a logged error and no module
 * start.
 */
using Plugin;
using Resto.Front.Api;
using Resto.Front.Api.Data.Organization;
using Sentry;
using System;
using System.Collections.Generic;
using Xunit;

namespace Tests
{
    public sealed class EntryPointTests
    {
        /// <summary>
        /// Records each Front API log call as a line starting with its level, so the tests can
        /// match both its text and its order.
        /// </summary>
        private sealed class FrontLog : ILog
        {
            public readonly List<string> Lines = new List<string>();

            public void Info(string message) { Lines.Add("INFO " + message); }
            public void Warn(string message) { Lines.Add("WARN " + message); }
            /// <summary>
            /// A null exception leaves nothing after the bar.
            /// </summary>
            public void Error(string message, Exception exception) { Lines.Add("ERROR " + message + " | " + exception?.Message); }
        }

        /// <summary>
        /// One object serves as the operation service, its host terminal and its restaurant, so
        /// both the terminal and the restaurant are named Test.
        /// </summary>
        private sealed class Host : IOperationService, ITerminal, IRestaurant
        {
            public Guid Id { get; } = Guid.NewGuid();
            public string Name => "Test";
            public string DepartmentCode => "T-1";
            public ITerminal GetHostTerminal() { return this; }
            public IRestaurant GetHostRestaurant() { return this; }
        }

        private static FrontLog SetHost(IOperationService operations)
        {
            FrontLog log = new FrontLog();
            PluginContext.Log = log;
            PluginContext.Operations = operations;
            return log;
        }

        [Fact]
        public void LoadAndUnload()
        {
            FrontLog log = SetHost(new Host());

            EntryPoint plugin = new EntryPoint();
            Assert.Contains(log.Lines, line => line.StartsWith("WARN Start project:") && line.Contains("0.3.10"));
            Assert.DoesNotContain(log.Lines, line => line.StartsWith("ERROR"));
            // A nonempty last event id shows that Sentry captured at least one event while the
            // plugin loaded.
            Assert.NotEqual(SentryId.Empty, SentrySdk.LastEventId);

            Serilog.Log.Error(new InvalidOperationException("boom"), "Order failed");
            // The boom error must be the newest line, ERROR Order failed | boom, which shows the
            // Serilog pipeline reaches the Front log with the exception.
            Assert.Equal("ERROR Order failed | boom", log.Lines[log.Lines.Count - 1]);

            plugin.Dispose();
            int released = log.Lines.IndexOf("INFO Module subscription released");
            // Module stopping must come before the release, so its index must lie between 0 and
            // released - 1; if either line is missing, a -1 makes this fail.
            Assert.InRange(log.Lines.IndexOf("INFO Module stopping"), 0, released - 1);
            Assert.Equal("INFO Plugin stopped.", log.Lines[log.Lines.Count - 1]);
        }

        [Fact]
        public void FailedLoad()
        {
            FrontLog log = SetHost(null);

            // The constructor must not throw here; the null service is expected to end as a logged
            // error.
            new EntryPoint().Dispose();
            Assert.Contains(log.Lines, line => line.StartsWith("ERROR"));
            Assert.DoesNotContain(log.Lines, line => line.Contains("Module started"));
            Assert.Equal("INFO Plugin stopped.", log.Lines[log.Lines.Count - 1]);
        }
    }
}
