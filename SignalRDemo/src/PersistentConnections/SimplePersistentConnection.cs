/*
 * Echoes each message received on this connection to all connected clients.
 */
using System.Web;
using Microsoft.AspNet.SignalR;

namespace SignalRDemo.PersistentConnections
{
    public class SimplePersistentConnection : PersistentConnection
    {
        protected override System.Threading.Tasks.Task OnReceived(IRequest request, string connectionId, string data)
        {
            return Connection.Broadcast(data);
        }

    }
}
