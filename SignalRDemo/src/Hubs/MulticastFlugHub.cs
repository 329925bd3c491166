/*
 * Keeps a shared count of free seats per flight id and lets clients book seats and join per-flight
 * groups. A client joins group "flug"+id through RegisterForFlight to receive the FlightUpdated
 * push that BookFlight sends after each successful booking. The seat table and ticket counter are
 * static, so every hub instance shares them. The connection lifecycle overrides broadcast a status
 * line to all clients.
 */
using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Hubs;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Web;

namespace SignalRDemo.Hubs
{
    public class MulticastFlugHub : Hub
    {
        /// <summary>
        /// Seats left per flight id; nothing here adds keys after the static constructor, so only
        /// those ids can be booked.
        /// </summary>
        private static Dictionary<int, int> freePerFlight;
        private static int nextTicket;

        static MulticastFlugHub()
        {
            freePerFlight = new Dictionary<int,int>();
            nextTicket = 1;
            freePerFlight[4711] = 100;
            freePerFlight[4712] = 100;
            freePerFlight[4713] = 100;
        }

        public void RegisterForFlight(int flugId)
        {
            Groups.Add(Context.ConnectionId, "flug" + flugId);
        }

        public void UnRegisterForFlight(int flugId)
        {
            Groups.Remove(Context.ConnectionId, "flug"+flugId);
        }

        public string BookFlight(int flugId, string vorname, string nachname)
        {
            String name = Clients.Caller.name;
            int frei;
            string ticketId;
            // The lock covers both the seat table and nextTicket, so concurrent bookings cannot
            // both take the last seat or reuse a ticket number; with one seat left, the second
            // caller reads 0 and throws.
            lock (freePerFlight)
            {
                if(!freePerFlight.ContainsKey(flugId))
                    throw new FlugException("Flug "+flugId+" existiert nicht!")
                    {
                        FlugId = flugId
                    };

                frei = freePerFlight[flugId];
                if (frei <= 0)
                    throw new FlugException("Flug " + flugId + " ist ausgebucht!")
                    {
                        FlugId = flugId
                    };

                frei--;
                freePerFlight[flugId] = frei;
                // Ticket ids are sequential across all flights, e.g. the first booking returns T1
                // and leaves 99 seats on its flight.
                ticketId = "T" + nextTicket;
                nextTicket++;
            }

            Clients.Caller.BookFlightCompleted(flugId, ticketId, vorname, nachname);
            // Both notifications are sent outside the lock, using the frei value captured inside
            // it.
            Clients.Group("flug"+flugId).FlightUpdated(flugId, ticketId, frei);

            if(Clients.Caller.Address != null)
            {
                String address = Clients.Caller.Address.ToString();
                Debug.WriteLine(address);
            }

            return ticketId;
        }

        // Calls when user is seen as offline by application, when network becomes unavailable, or computer goes to sleep mode, etc.
        public override Task OnDisconnected()
        {
            return Task.Factory.StartNew(() => 
                {
                    Clients.All.Status(Context.ConnectionId + " disconnected");
                }
            );
        } 
        // Calls when user comes online or refreshes browser.
        public override Task OnConnected() 
        {
            return Task.Factory.StartNew(() => 
                {
                    Clients.All.Status(Context.ConnectionId + " connected");
                }
            );
        } 
        // Calls when connection restored after a timeout
        public override Task OnReconnected() 
        {
            return Task.Factory.StartNew(() => 
                {
                    Clients.All.Status(Context.ConnectionId + " reconnected");
                }
            );
        } 
    }
}
