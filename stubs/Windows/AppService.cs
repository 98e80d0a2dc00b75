// Stand-in for Windows.ApplicationModel.AppService (UWP): the connection between an app's service
// and the process that calls it. There is no UWP broker here: the app side opens an
// AppServiceListener on this machine's loopback, and messages (ValueSets) travel over a socket.
namespace Windows.ApplicationModel.AppService
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading;
    using System.Threading.Tasks;
    using Windows.Foundation;
    using Windows.Foundation.Collections;

    public enum AppServiceConnectionStatus
    {
        Success = 0,
        AppUnavailable = 2,
    }

    /// <summary>
    /// The real enum also has values such as ResourceLimitsExceeded and Unknown.
    /// </summary>
    public enum AppServiceResponseStatus
    {
        Success = 0,
        Failure = 1,
    }

    public sealed class AppServiceConnection : IDisposable
    {
        private readonly Dictionary<int, TaskCompletionSource<AppServiceResponse>> pending = new Dictionary<int, TaskCompletionSource<AppServiceResponse>>();
        private TcpClient client;
        private BinaryWriter writer;
        private int lastId;
        private bool closed;
        private bool disposed;

        public AppServiceConnection()
        {
        }

        internal AppServiceConnection(TcpClient client)
        {
            this.client = client;
        }

        public string AppServiceName { get; set; }

        public string PackageFamilyName { get; set; }

        public event TypedEventHandler<AppServiceConnection, AppServiceRequestReceivedEventArgs> RequestReceived;

        /// <summary>
        /// Raised when the other side goes away, not when this side is disposed.
        /// </summary>
        public event TypedEventHandler<AppServiceConnection, AppServiceClosedEventArgs> ServiceClosed;

        /// <summary>
        /// The calling side looks up the app's service on this machine; a connection handed out by
        /// AppServiceListener.AcceptAsync starts taking messages when it is opened.
        /// </summary>
        public IAsyncOperation<AppServiceConnectionStatus> OpenAsync()
        {
            return new AsyncOperation<AppServiceConnectionStatus>(Task.Run(() =>
            {
                if (client == null)
                {
                    try
                    {
                        var port = int.Parse(File.ReadAllText(AppServiceListener.PortFile(PackageFamilyName, AppServiceName)));
                        client = new TcpClient();
                        client.Connect(IPAddress.Loopback, port);
                    }
                    catch (Exception e) when (e is IOException || e is SocketException || e is FormatException)
                    {
                        client = null;
                        return AppServiceConnectionStatus.AppUnavailable;
                    }
                }
                writer = new BinaryWriter(client.GetStream());
                new Thread(ReadMessages) { IsBackground = true, Name = "AppServiceConnection" }.Start();
                return AppServiceConnectionStatus.Success;
            }));
        }

        public IAsyncOperation<AppServiceResponse> SendMessageAsync(ValueSet message)
        {
            var answer = new TaskCompletionSource<AppServiceResponse>(TaskCreationOptions.RunContinuationsAsynchronously);
            int id = Interlocked.Increment(ref lastId);
            lock (pending)
            {
                pending[id] = answer;
            }
            if (closed || !Send(false, id, message))
            {
                Answer(id, new AppServiceResponse(AppServiceResponseStatus.Failure, new ValueSet()));
            }
            return new AsyncOperation<AppServiceResponse>(answer.Task);
        }

        public void Dispose()
        {
            disposed = true;
            client?.Close();
        }

        internal bool Send(bool isResponse, int id, ValueSet message)
        {
            try
            {
                lock (pending)
                {
                    writer.Write(isResponse);
                    writer.Write(id);
                    message.Write(writer);
                    writer.Flush();
                }
                return true;
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is NullReferenceException)
            {
                return false;
            }
        }

        private void Answer(int id, AppServiceResponse response)
        {
            TaskCompletionSource<AppServiceResponse> answer;
            lock (pending)
            {
                if (pending.TryGetValue(id, out answer))
                {
                    pending.Remove(id);
                }
            }
            answer?.TrySetResult(response);
        }

        private void ReadMessages()
        {
            try
            {
                var reader = new BinaryReader(client.GetStream());
                while (true)
                {
                    bool isResponse = reader.ReadBoolean();
                    int id = reader.ReadInt32();
                    var message = ValueSet.Read(reader);
                    if (isResponse)
                    {
                        Answer(id, new AppServiceResponse(AppServiceResponseStatus.Success, message));
                    }
                    else
                    {
                        var args = new AppServiceRequestReceivedEventArgs(new AppServiceRequest(this, id, message));
                        Task.Run(() => RequestReceived?.Invoke(this, args));
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is InvalidOperationException)
            {
            }
            closed = true;
            lock (pending)
            {
                foreach (var id in new List<int>(pending.Keys))
                {
                    pending[id].TrySetResult(new AppServiceResponse(AppServiceResponseStatus.Failure, new ValueSet()));
                }
                pending.Clear();
            }
            if (!disposed)
            {
                ServiceClosed?.Invoke(this, new AppServiceClosedEventArgs());
            }
        }
    }

    /// <summary>
    /// Stand-in for the broker that starts an app's service and hands it each connection: the app
    /// listens on this machine's loopback and leaves its port in a file in the temp folder, named
    /// by package family and service name, where AppServiceConnection.OpenAsync finds it.
    /// </summary>
    public sealed class AppServiceListener : IDisposable
    {
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly string portFile;

        public AppServiceListener(string packageFamilyName, string appServiceName)
        {
            listener.Start();
            portFile = PortFile(packageFamilyName, appServiceName);
            File.WriteAllText(portFile, ((IPEndPoint)listener.LocalEndpoint).Port.ToString());
        }

        public async Task<AppServiceConnection> AcceptAsync()
        {
            return new AppServiceConnection(await listener.AcceptTcpClientAsync());
        }

        public void Dispose()
        {
            File.Delete(portFile);
            listener.Stop();
        }

        internal static string PortFile(string packageFamilyName, string appServiceName)
        {
            return Path.Combine(Path.GetTempPath(), packageFamilyName + "." + appServiceName + ".port");
        }
    }

    public sealed class AppServiceResponse
    {
        internal AppServiceResponse(AppServiceResponseStatus status, ValueSet message)
        {
            Status = status;
            Message = message;
        }

        public AppServiceResponseStatus Status { get; }

        public ValueSet Message { get; }
    }

    public sealed class AppServiceRequest
    {
        private readonly AppServiceConnection connection;
        private readonly int id;

        internal AppServiceRequest(AppServiceConnection connection, int id, ValueSet message)
        {
            this.connection = connection;
            this.id = id;
            Message = message;
        }

        public ValueSet Message { get; }

        public IAsyncOperation<AppServiceResponseStatus> SendResponseAsync(ValueSet message)
        {
            var status = connection.Send(true, id, message) ? AppServiceResponseStatus.Success : AppServiceResponseStatus.Failure;
            return new AsyncOperation<AppServiceResponseStatus>(Task.FromResult(status));
        }
    }

    public sealed class AppServiceRequestReceivedEventArgs
    {
        internal AppServiceRequestReceivedEventArgs(AppServiceRequest request)
        {
            Request = request;
        }

        public AppServiceRequest Request { get; }

        /// <summary>
        /// The request stays answerable until its response is sent, so the deferral holds nothing.
        /// </summary>
        public AppServiceDeferral GetDeferral()
        {
            return new AppServiceDeferral();
        }
    }

    /// <summary>
    /// Complete does nothing here, while the real deferral keeps the request open until it is
    /// called.
    /// </summary>
    public sealed class AppServiceDeferral
    {
        public void Complete()
        {
        }
    }

    /// <summary>
    /// Unlike the real class, this carries no Status saying why the connection closed.
    /// </summary>
    public sealed class AppServiceClosedEventArgs
    {
    }
}
