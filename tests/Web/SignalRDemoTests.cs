/*
 * Runs SignalRDemo through SignalRDemoSite on fixed port 15923 and checks it from two sides. A
 * persistent connection is tested with two PersistentConnectionClient console processes. A hub is
 * tested with two SignalR HubConnections. The test constructor takes the fixture only so that
 * xUnit starts the site before the tests, and keeps no reference to it.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using Calvotro.ModuleConfigurator.Tests.Helpers;
using Microsoft.AspNet.SignalR.Client;
using Xunit;

namespace Calvotro.ModuleConfigurator.Tests.Web
{
    /// <summary>
    /// SignalRDemo on the port that PersistentConnectionClient calls.
    /// </summary>
    public class SignalRDemoSite : AspNetSite
    {
        public SignalRDemoSite() : base(Path.Combine("SignalRDemo", "src"), 15923)
        {
        }
    }

    public class SignalRDemoTests : IClassFixture<SignalRDemoSite>
    {
        public SignalRDemoTests(SignalRDemoSite site)
        {
        }

        /// <summary>PersistentConnectionClient, its output lines collected as they come.</summary>
        private sealed class Client : IDisposable
        {
            private readonly Process process;
            /// <summary>
            /// Output lines arrive on the process's event thread. The collection lets WaitFor block
            /// on them with a timeout.
            /// </summary>
            private readonly BlockingCollection<string> lines = new BlockingCollection<string>();

            public Client()
            {
                process = Process.Start(new ProcessStartInfo("mono", $"\"{Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PersistentConnectionClient.exe")}\"")
                {
                    UseShellExecute = false,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true
                });
                // Null Data marks the end of output and is not queued.
                process.OutputDataReceived += (sender, e) => { if (e.Data != null) lines.Add(e.Data); };
                process.BeginOutputReadLine();
                // An empty line lets the client connect, and the constructor returns only once it
                // reports the connection.
                process.StandardInput.WriteLine();
                WaitFor("Verbindung aufgebaut!");
            }

            public void Send(string line) => process.StandardInput.WriteLine(line);

            public void WaitFor(string expected)
            {
                string line;
                // Lines before the expected one are discarded. Each wait lasts up to 20 seconds;
                // on a timeout, TryTake sets the line to null and the assertion fails.
                while (lines.TryTake(out line, TimeSpan.FromSeconds(20)) && line != expected) { }
                Assert.Equal(expected, line);
            }

            public void Dispose()
            {
                // The client is asked to exit, given ten seconds, and then killed.
                process.StandardInput.WriteLine("exit");
                if (!process.WaitForExit(10000))
                    process.Kill();
                process.Dispose();
            }
        }

        [Fact]
        public void ALineSentByOneClientIsReceivedByBoth()
        {
            using (var first = new Client())
            using (var second = new Client())
            {
                first.Send("Hallo Welt");
                // The sender receives its own line as well as the other client.
                first.WaitFor("Empfangen: Hallo Welt");
                second.WaitFor("Empfangen: Hallo Welt");
            }
        }

        [Fact]
        public void ABookingIsAnsweredToTheCallerAndPushedToTheFlightsGroup()
        {
            using (var caller = new HubConnection("http://localhost:15923/"))
            using (var listener = new HubConnection("http://localhost:15923/"))
            {
                var callerHub = caller.CreateHubProxy("MulticastFlugHub");
                var listenerHub = listener.CreateHubProxy("MulticastFlugHub");
                var completed = new BlockingCollection<string>();
                var updated = new BlockingCollection<string>();
                // The caller never registers for the flight, so FlightUpdated must not reach it;
                // this counter must stay at zero.
                var callerUpdated = 0;
                callerHub.On<int, string, string, string>("BookFlightCompleted", (flug, ticket, vorname, nachname) => completed.Add($"{flug} {ticket} {vorname} {nachname}"));
                callerHub.On<int, string, int>("FlightUpdated", (flug, ticket, frei) => callerUpdated++);
                listenerHub.On<int, string, int>("FlightUpdated", (flug, ticket, frei) => updated.Add($"{flug} {ticket} {frei}"));
                caller.Start().Wait();
                listener.Start().Wait();
                // The listener joins the flight's group before the booking, so it receives the
                // update.
                listenerHub.Invoke("RegisterForFlight", 4712).Wait();

                var ticketId = callerHub.Invoke<string>("BookFlight", 4712, "Max", "Muster").Result;
                Assert.Matches("^T[0-9]+$", ticketId);
                Assert.True(completed.TryTake(out var booking, 10000));
                Assert.Equal("4712 " + ticketId + " Max Muster", booking);
                Assert.True(updated.TryTake(out var update, 10000));
                // The update carries flight, ticket and the value 99 for the third argument.
                Assert.Equal("4712 " + ticketId + " 99", update);
                Assert.Equal(0, callerUpdated);

                // The server's error surfaces as an AggregateException from Wait, with the
                // server's message in the inner exception.
                var unknown = Assert.Throws<AggregateException>(() => callerHub.Invoke<string>("BookFlight", 1, "Max", "Muster").Wait());
                Assert.Equal("Flug 1 existiert nicht!", unknown.InnerException.Message);
            }
        }
    }
}
