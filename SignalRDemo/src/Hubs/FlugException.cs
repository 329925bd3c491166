using System;

namespace SignalRDemo.Hubs
{
    /// <summary>
    /// Ein Flug existiert nicht oder ist ausgebucht
    /// </summary>
    public class FlugException : Exception
    {
        public FlugException(string message)
            : base(message)
        {
        }

        public int FlugId { get; set; }
    }
}
