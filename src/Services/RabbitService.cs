using ValnoLia.Shell.Models;

namespace ValnoLia.Shell.Services
{
    using EasyNetQ;
    using EasyNetQ.Persistent;
    using EasyNetQ.Topology;
    using Microsoft.Extensions.DependencyInjection;
    using System;
    using System.Text;
    using System.Threading;

    /// <summary>
    /// RabbitService
    /// </summary>
    public class RabbitService : IRabbitService
    {
        /// <summary>
        /// bus
        /// </summary>
        public static IBus bus;

        /// <summary>
        /// actionToRun
        /// </summary>
        public static Action<ComundaMessage> actionToRun;

        /// <summary>
        /// To create a "bus", we create a connection to the RabbitMQ.
        /// </summary>
        /// <param name="hostName">hostName</param>
        /// <param name="port">port</param>
        /// <param name="virtualHost">virtualHost</param>
        /// <param name="userName">userName</param>
        /// <param name="password">password</param>
        /// <returns>whether the connection came up</returns>
        public bool Initialize(string hostName, string port, string virtualHost, string userName, string password)
        {
            // The static bus is replaced even when the connection below fails, so later calls use
            // this new instance.
            bus = new ServiceCollection()
                .AddEasyNetQ($"host={hostName}:{port};virtualHost={virtualHost};username={userName};password={password}")
                .Services
                .BuildServiceProvider()
                .GetRequiredService<IBus>();
            try
            {
                // This blocks until the consumer connection is attempted. Any error becomes false
                // instead of propagating.
                bus.Advanced.EnsureConnectedAsync(PersistentConnectionType.Consumer, CancellationToken.None).GetAwaiter().GetResult();
                return bus.Advanced.GetConnectionStatus(PersistentConnectionType.Consumer).State == PersistentConnectionState.Connected;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// SubscribeToComunda
        /// </summary>
        /// <param name="queueName">queueName</param>
        public void SubscribeToComunda(string queueName)
        {
            var queue = new Queue(queueName, false);
            // Initialize must have run first and actionToRun must be set; a null handler throws on
            // every delivery. Bodies are decoded as UTF-8. The call blocks until the consumer is
            // registered.
            bus.Advanced.ConsumeAsync(queue,
                (body, properties, info) => actionToRun.Invoke(new ComundaMessage { Message = Encoding.UTF8.GetString(body.ToArray()) })).GetAwaiter().GetResult();
        }
    }
}
