using System;
using System.Collections.Generic;

namespace Infrastructure.Workers.BackgroundWorkers
{
    public class ConnectionStatusWorker
    {
        /// <summary>
        /// The last time each access point code was seen by the connection test.
        /// </summary>
        public static Dictionary<string, DateTime> APConnections { get; } = new();
    }
}
