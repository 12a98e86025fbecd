/*
 * Wraps one outgoing network request. The constructor stores the message name, payload, progress
 * flag and timeout, send passes them once to the NetworkClient, and the response later stored in
 * response is read through GetModel and GetErrorCode. Listeners added with addEventListener hear a
 * RESULT dispatch, after which all handlers are cleared.
 */
namespace Logic
{
    public class ClientMsg : EventDispatcher
    {

        public const double DEFAULT_TIMEOUT = 10d;

        private Network.NetworkClient _client;

        public string msg;
        public object dataObj;
        public double timeout;
        public bool showProgress;
        public NetworkEventResponse response;
        public object reqDataObj;

        public bool hasNetworkData
        {
            get
            {
                return response != null && response.rawDataObj != null;
            }
        }

        private bool _isSended = false;

        public ClientMsg(Network.NetworkClient client, string msg, object data)
            : this(client, msg, data, false, DEFAULT_TIMEOUT)
        {
        }
        public ClientMsg(Network.NetworkClient client, string msg, object data, bool showProgress) :
            this(client, msg, data, showProgress, DEFAULT_TIMEOUT)
        {
        }
        public ClientMsg(Network.NetworkClient client, string msg, object data, bool showProgress, double timeout)
        {
            this._client = client;

            this.msg = msg;
            this.dataObj = data;
            this.showProgress = showProgress;
            // A zero or negative timeout falls back to DEFAULT_TIMEOUT, so 0 becomes 10.
            this.timeout = timeout <= 0 ? DEFAULT_TIMEOUT : timeout;
        }

        public T GetModel<T>() where T : AbstractData, new()
        {
            return GetModel<T>(true);
        }

        public T GetModel<T>(bool showError) where T : AbstractData, new()
        {
            // Returns null while no response has been stored.
            if (response == null)
                return null;

            return response.GetModel<T>(showError);
        }
        public eErrors GetErrorCode(eErrors defaultError = eErrors.SUCCESS)
        {
            return AbstractHandler.GetErrorCode(response, defaultError);
        }

        internal bool send()
        {
            // Only the first call with a non-empty msg sends; later calls return false without
            // contacting the client.
            if (_isSended || string.IsNullOrEmpty(this.msg))
                return false;

            _isSended = true;
            _client.Send(this.msg, this.dataObj, this.showProgress, this.timeout);

            return true;
        }

        public void addEventListener(dispatchHandlerDelegate handler)
        {
            addEventListener(NetworkQueryEvent.RESULT, handler);
        }

        public void dispatchEvent(NetworkQueryEvent.State result)
        {
            dispatchEvent(new NetworkQueryEvent(result));
            // Handlers are cleared after each dispatch, so a listener runs at most once per
            // registration.
            clearHandlers();
        }
    }
}
