// Part of the stand-in for the ASP.NET SignalR server (see PersistentConnection.cs): hubs, their
// callers' context, the dynamic client proxies and groups.
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR.Hubs;
using Newtonsoft.Json.Linq;

namespace Microsoft.AspNet.SignalR
{
    public class HubConfiguration
    {
        /// <summary>Sends a failed hub method's exception message to the caller.</summary>
        public bool EnableDetailedErrors { get; set; }
    }

    public abstract class Hub
    {
        public HubCallerContext Context { get; internal set; }

        public HubConnectionContext Clients { get; internal set; }

        public IGroupManager Groups { get; internal set; }

        public virtual Task OnConnected()
        {
            return Task.FromResult(0);
        }

        public virtual Task OnDisconnected()
        {
            return Task.FromResult(0);
        }

        public virtual Task OnReconnected()
        {
            return Task.FromResult(0);
        }
    }
}

namespace Microsoft.AspNet.SignalR.Hubs
{
    public class HubCallerContext
    {
        internal HubCallerContext(string connectionId)
        {
            ConnectionId = connectionId;
        }

        public string ConnectionId { get; }
    }

    public interface IGroupManager
    {
        Task Add(string connectionId, string groupName);

        Task Remove(string connectionId, string groupName);
    }

    public class HubConnectionContext
    {
        private readonly HubDispatcher dispatcher;
        private readonly string hubName;

        internal HubConnectionContext(HubDispatcher dispatcher, string hubName, ClientConnection caller, JObject callerState)
        {
            this.dispatcher = dispatcher;
            this.hubName = hubName;
            Caller = new ClientProxy(hubName, () => new[] { caller }, callerState ?? new JObject());
            All = new ClientProxy(hubName, () => dispatcher.Connections.Where(c => c.Hubs.Contains(hubName, StringComparer.OrdinalIgnoreCase)), null);
        }

        /// <summary>The calling connection; its members read the state the client sent along.</summary>
        public dynamic Caller { get; }

        public dynamic All { get; }

        /// <summary>
        /// Group takes no connections to leave out, unlike SignalR's Group(groupName, params
        /// exclude), and this context has no Others, Client or AllExcept.
        /// </summary>
        public dynamic Group(string groupName)
        {
            var key = HubDispatcher.GroupKey(hubName, groupName);
            return new ClientProxy(hubName, () => dispatcher.Connections.Where(c => c.Groups.ContainsKey(key)), null);
        }
    }

    /// <summary>Calls a client-side hub method on every connection it stands for.</summary>
    internal sealed class ClientProxy : DynamicObject
    {
        private readonly string hubName;
        private readonly Func<IEnumerable<ClientConnection>> connections;
        private readonly JObject state;

        public ClientProxy(string hubName, Func<IEnumerable<ClientConnection>> connections, JObject state)
        {
            this.hubName = hubName;
            this.connections = connections;
            this.state = state;
        }

        public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
        {
            var invocation = new { H = hubName, M = binder.Name, A = args };
            foreach (var connection in connections())
                connection.SendMessages(invocation);
            result = Task.FromResult(0);
            return true;
        }

        /// <summary>
        /// State can only be read here: with no TrySetMember, assigning a member of Caller throws
        /// at run time, whereas SignalR keeps such assignments and returns the state to the client
        /// with the result.
        /// </summary>
        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            var value = state?[binder.Name];
            result = value is JValue plain ? plain.Value : value;
            return state != null;
        }
    }

    /// <summary>The hubs' endpoint: invokes hub methods sent by the clients and answers with their results.</summary>
    internal sealed class HubDispatcher : PersistentConnection
    {
        private readonly HubConfiguration configuration;

        public HubDispatcher(HubConfiguration configuration)
        {
            this.configuration = configuration;
        }

        internal static string GroupKey(string hubName, string groupName) => hubName.ToLowerInvariant() + "." + groupName;

        /// <summary>
        /// Hubs are matched by class name only, so a name given by SignalR's HubName attribute is
        /// not found.
        /// </summary>
        private static Type FindHub(string name)
        {
            return AppDomain.CurrentDomain.GetAssemblies().SelectMany(TypesOf)
                .FirstOrDefault(type => typeof(Hub).IsAssignableFrom(type) && !type.IsAbstract && type.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
        }

        private static IEnumerable<Type> TypesOf(System.Reflection.Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (System.Reflection.ReflectionTypeLoadException exception)
            {
                return exception.Types.Where(type => type != null);
            }
        }

        private Hub CreateHub(Type type, ClientConnection connection, JObject state)
        {
            var hub = (Hub)Activator.CreateInstance(type);
            hub.Context = new HubCallerContext(connection.Id);
            hub.Clients = new HubConnectionContext(this, type.Name, connection, state);
            hub.Groups = new GroupManager(this, type.Name);
            return hub;
        }

        internal override void OnConnected(ClientConnection connection, bool reconnected)
        {
            foreach (var type in connection.Hubs.Select(FindHub).Where(type => type != null))
            {
                var hub = CreateHub(type, connection, null);
                (reconnected ? hub.OnReconnected() : hub.OnConnected()).Wait();
            }
        }

        internal override void OnDisconnected(ClientConnection connection)
        {
            foreach (var type in connection.Hubs.Select(FindHub).Where(type => type != null))
                CreateHub(type, connection, null).OnDisconnected().Wait();
        }

        /// <summary>
        /// {"H": hub, "M": method, "A": [arguments], "I": id, "S": {state}} -> {"I": id, "R": result}
        /// or {"I": id, "E": error}, on the caller's connection.
        /// </summary>
        protected override Task OnReceived(IRequest request, string connectionId, string data)
        {
            var invocation = JObject.Parse(data);
            var connection = Connections.First(c => c.Id == connectionId);
            var hubName = (string)invocation["H"];
            var methodName = (string)invocation["M"];
            var arguments = (JArray)invocation["A"] ?? new JArray();
            var id = (string)invocation["I"];
            try
            {
                var type = FindHub(hubName) ?? throw new InvalidOperationException("'" + hubName + "' Hub could not be resolved.");
                var method = type.GetMethods().FirstOrDefault(m => m.Name.Equals(methodName, StringComparison.OrdinalIgnoreCase)
                    && m.DeclaringType != typeof(Hub) && m.DeclaringType != typeof(object) && m.GetParameters().Length == arguments.Count)
                    ?? throw new InvalidOperationException("'" + methodName + "' method could not be resolved.");
                var values = method.GetParameters().Select((parameter, index) => arguments[index].ToObject(parameter.ParameterType)).ToArray();
                object result;
                try
                {
                    result = method.Invoke(CreateHub(type, connection, invocation["S"] as JObject), values);
                }
                catch (System.Reflection.TargetInvocationException exception)
                {
                    throw exception.InnerException;
                }
                if (result is Task task)
                {
                    task.Wait();
                    result = task.GetType().IsGenericType ? task.GetType().GetProperty("Result").GetValue(task) : null;
                }
                // The reply carries no S field, as state changes are not sent back here.
                connection.Send(new { I = id, R = result });
            }
            catch (Exception exception)
            {
                var error = exception is AggregateException aggregate ? aggregate.InnerException : exception;
                connection.Send(new
                {
                    I = id,
                    E = configuration.EnableDetailedErrors ? error.Message : "There was an error invoking Hub method '" + hubName + "." + methodName + "'."
                });
            }
            return Task.FromResult(0);
        }
    }

    /// <summary>The groups of one hub: a connection belongs to a group of the hub it was added by.</summary>
    internal sealed class GroupManager : IGroupManager
    {
        private readonly HubDispatcher dispatcher;
        private readonly string hubName;

        public GroupManager(HubDispatcher dispatcher, string hubName)
        {
            this.dispatcher = dispatcher;
            this.hubName = hubName;
        }

        public Task Add(string connectionId, string groupName)
        {
            foreach (var connection in dispatcher.Connections.Where(c => c.Id == connectionId))
                connection.Groups[HubDispatcher.GroupKey(hubName, groupName)] = true;
            return Task.FromResult(0);
        }

        public Task Remove(string connectionId, string groupName)
        {
            foreach (var connection in dispatcher.Connections.Where(c => c.Id == connectionId))
                connection.Groups.TryRemove(HubDispatcher.GroupKey(hubName, groupName), out _);
            return Task.FromResult(0);
        }
    }
}
