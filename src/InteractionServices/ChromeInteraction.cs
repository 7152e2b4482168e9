namespace ValnoLia.Shell.InteractionServices
{
    using ValnoLia.Shell.LoggerHandler;
    using ValnoLia.Shell.Models;
    using ValnoLia.Shell.Services;

    /// <summary>
    /// ChromeInteraction: the page's window.external, through which it hands the shell what only the page knows
    /// </summary>
    public class ChromeInteraction
    {
        private readonly MainWindow _mainWindow;

        private readonly IRabbitService _rabbitService = new RabbitService();

        /// <summary>
        /// Initializes a new instance of the <see cref="ChromeInteraction"/> class.
        /// </summary>
        /// <param name="mainWindow">mainWindow</param>
        public ChromeInteraction(MainWindow mainWindow)
        {
            this._mainWindow = mainWindow;
        }

        /// <summary>
        /// GetValue
        /// </summary>
        /// <param name="key">key</param>
        /// <returns>string</returns>
        public string GetValue(string key)
        {
            return DataInteractionService.GetValue(key);
        }

        /// <summary>
        /// SaveValue
        /// </summary>
        /// <param name="key">key</param>
        /// <param name="value">value</param>
        /// <returns>boolean</returns>
        public bool SaveValue(string key, string value)
        {
            return DataInteractionService.SaveValue(key, value);
        }

        /// <summary>
        /// RemoveValue
        /// </summary>
        /// <param name="key">key</param>
        /// <returns>boolean</returns>
        public bool RemoveValue(string key)
        {
            return DataInteractionService.RemoveValue(key);
        }

        /// <summary>
        /// SetDownloadPath
        /// </summary>
        /// <param name="path">path</param>
        public void SetDownloadPath(string path)
        {
            this._mainWindow.SetDownloadPath(path);
        }

        /// <summary>
        /// GetMappedPortNumber
        /// </summary>
        /// <param name="deviceCaption">deviceCaption</param>
        /// <returns>int</returns>
        public int GetMappedPortNumber(string deviceCaption)
        {
            return MachineService.GetMappedPortNumber(deviceCaption);
        }

        /// <summary>
        /// Connects to the broker and subscribes to the Comunda queue.
        /// </summary>
        /// <param name="hostName">hostName</param>
        /// <param name="port">port</param>
        /// <param name="virtualHost">virtualHost</param>
        /// <param name="userName">userName</param>
        /// <param name="password">password</param>
        /// <param name="queueName">queueName</param>
        /// <returns>whether it connected</returns>
        public bool SubscribeToComunda(string hostName, string port, string virtualHost, string userName, string password, string queueName)
        {
            if (!this._rabbitService.Initialize(hostName, port, virtualHost, userName, password))
            {
                return false;
            }

            this._rabbitService.SubscribeToComunda(queueName);
            return true;
        }

        /// <summary>
        /// LogCashAcceptorEvent
        /// </summary>
        /// <param name="eventName">eventName</param>
        /// <param name="status">status</param>
        /// <param name="appID">appID</param>
        /// <param name="transactionID">transactionID</param>
        /// <param name="amount">amount</param>
        /// <param name="errorCode">errorCode</param>
        /// <param name="errorMessage">errorMessage</param>
        public void LogCashAcceptorEvent(string eventName, string status, string appID, string transactionID, string amount, string errorCode, string errorMessage)
        {
            Logger.LoggerEvent(new CashAcceptorEventModel
            {
                Event = eventName,
                Status = status,
                AppID = appID,
                TransactionID = transactionID,
                Amount = amount,
                ErrorCode = errorCode,
                ErrorMessage = errorMessage,
            });
        }
    }
}
