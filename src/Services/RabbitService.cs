using ValnoLia.Shell.Models;

namespace ValnoLia.Shell.Services
{
    using EasyNetQ;
    using EasyNetQ.Topology;
    using System;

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
        /// actionTorun
        /// </summary>
        public static Action<ComundaMessage> actionTorun;

        /// <summary>
        /// To create a "bus", we create a connection to the RabbitMQ.
        /// </summary>
        /// <param name="hostName">hostName</param>
        /// <param name="port">port</param>
        /// <param name="virtualHost">virtualHost</param>
        /// <param name="userName">userName</param>
        /// <param name="password">password</param>
        /// <returns>bool</returns>
        public bool Initialize(string hostName, string port, string virtualHost, string userName, string password)
        {
            bus = RabbitHutch.CreateBus($"host={hostName}:{port};virtualHost={virtualHost};username={userName};password={password}");
            return bus.IsConnected;
        }

        /// <summary>
        /// SubscribeToComunda
        /// </summary>
        /// <param name="queueName">queueName</param>
        public void SubscribeToComunda(string queueName)
        {
            var someQueue = new Queue(queueName, false);
            bus.Advanced.Consume(someQueue,
                (body, properties, info) => actionTorun.Invoke(new ComundaMessage()));
        }
    }
}
