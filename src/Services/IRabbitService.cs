namespace ValnoLia.Shell.Services
{
    /// <summary>
    /// IRabbitService
    /// </summary>
    public interface IRabbitService
    {
        /// <summary>
        /// Connects to the RabbitMQ broker.
        /// </summary>
        /// <param name="hostName">hostName</param>
        /// <param name="port">port</param>
        /// <param name="virtualHost">virtualHost</param>
        /// <param name="userName">userName</param>
        /// <param name="password">password</param>
        /// <returns>bool</returns>
        bool Initialize(string hostName, string port, string virtualHost, string userName, string password);

        /// <summary>
        /// SubscribeToComunda
        /// </summary>
        /// <param name="queueName">queueName</param>
        void SubscribeToComunda(string queueName);
    }
}
