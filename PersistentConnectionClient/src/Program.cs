using Microsoft.AspNet.SignalR.Client;
using System;

namespace PersistentConnectionClient
{
    class Program
    {
        static void Main(string[] args)
        {
            // Vor Verwendung muss das SignalR-.NET-Client-Paket installiert 
            // sein (entweder per NuGet oder Konsole)

            Console.WriteLine("[Enter]");
            // Waits for Enter so the server can be started first.
            Console.ReadLine();

            // Erstellt die Verbindung mit dem Server.
            var connection = new Connection("http://localhost:15923/simple");

            // Lauscht auf Nachrichten; data enthält die vom Server
            // gesendete Nachricht
            connection.Received += data =>
            {
                Console.WriteLine("Empfangen: " + data);
            };

            // Fehlerbehandlung
            connection.Error += ex =>
            {
                Console.WriteLine("Fehler: " + ex.Message);
            };

            // Verbindung zum Server aufbauen
            connection.Start()
                .ContinueWith(task =>
                {
                    // Continuation runs on a thread-pool thread while Main already reads input, so
                    // this output can interleave with typing.
                    if (task.IsFaulted)
                    {
                        Console.WriteLine("Fehler: " + task.Exception.Message);
                    }
                    else
                    {
                        Console.WriteLine("Verbindung aufgebaut!");
                    }
                });

            // Nachrichten an den Server senden
            string line;
            // Loop ends on "exit" or when ReadLine returns null at end of input; Main then returns
            // without stopping the connection, and pending sends may not finish.
            while ((line = Console.ReadLine()) != null && line != "exit")
            {
                // Send is not awaited, so lines typed before Start completes may fault;
                // confirmations can print out of order relative to input.
                connection.Send(line).ContinueWith(task =>
                {
                    if (task.IsFaulted)
                    {
                        Console.WriteLine("Fehler: " + task.Exception.Message);
                    }
                    else
                    {
                        Console.WriteLine("Gesendet");
                    }
                });
            }
        }
    }
}
