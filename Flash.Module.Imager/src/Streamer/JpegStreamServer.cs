/*
 * Serves live camera frames over TCP as an MJPEG stream. Start spawns a background listener thread
 * and subscribes to the camera, whose callback pushes frames into the base-class queue. The
 * listener accepts connections asynchronously and gives each client its own background thread.
 * Each client thread dequeues frames, saves each one as a temporary JPEG file and streams that
 * file through MjpegWriter. IsRunning, the shared cancellation token and the _clients list tie the
 * threads together, and Stop tears them down in order under _isRunningLock.
 */
using Flash.Common.Services.SystemInfo.Abstractions;
using Flash.Infrastructure.DeviceAdapters.CameraAdapter.Abstraction;
using Flash.Infrastructure.DeviceAdapters.CameraAdapter.Abstraction.Models;
using Flash.Utils.Misc;
using Talbetra.Flash.Common.Logger;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Flash.Module.Imager.Streamer;

public class JpegStreamServer : StreamServerBase
{
    /// <summary>
    /// Milliseconds a client thread waits before polling again when no frame is queued.
    /// </summary>
    private const int CLIENT_SLEEP_ON_NO_QUEUE = 30;

    private readonly ICamera _camera;
    private readonly ICSWLogger _logger;
    private readonly ISystemInformationProvider _systemInformationProvider;
    private readonly int _fps;
    /// <summary>
    /// Serializes Start and Stop, so IsRunning, the server thread and the camera subscription
    /// change together.
    /// </summary>
    private readonly object _isRunningLock = new ();
    /// <summary>
    /// Accepted client sockets. Stop and each client thread's cleanup lock the list while changing
    /// it.
    /// </summary>
    private readonly List<Socket> _clients;

    /// <summary>
    /// Created by the server thread once the socket is listening. Client threads read it, so it
    /// exists before any client is accepted.
    /// </summary>
    private CancellationTokenSource? _stopListeningTokenSource;
    private Socket? _socketServer;
    private Thread? _serverThread;
    private int _clientIndex;

    /// <summary>
    /// maxFps sets the target delay between frames sent to each client. maxQueuedFrame goes to the
    /// base class.
    /// </summary>
    public JpegStreamServer(ICamera camera, ICSWLogger logger, ISystemInformationProvider systemInformationProvider, int maxFps = 30, int maxQueuedFrame = 5)
        : base(maxQueuedFrame)
    {
        _clients = new List<Socket>();
        _fps = maxFps;
        _camera = camera;
        _logger = logger;
        _systemInformationProvider = systemInformationProvider;
    }

    public override void Start(int port)
    {
        // Returns silently when already running, so a second Start doesn't open another listener.
        if (IsRunning)
            return;

        var startRes = MiscUtils.TryLockAction(
            _isRunningLock, TimeSpan.FromSeconds(5),
            () =>
            {
                // IsRunning is set before the thread starts, because ServerThread loops only while
                // it is true. The camera is subscribed last, and its callback drops frames
                // whenever IsRunning is false.
                _serverThread = ThreadHelper.CreateBgThread(ServerThread, nameof(JpegStreamServer));
                IsRunning = true;
                _serverThread.Start(port);
                _camera.StartLiveStreaming(LiveImageSourceOnImageAvailable);
            });

        // A false result is reported to the caller as a timeout.
        if (!startRes)
        {
            _logger.LogError("Unable to start camera streaming - timeout.");
            throw new TimeoutException("Unable to start camera streaming - timeout.");
        }
    }

    /// <summary>
    /// The shutdown order matters. Clearing IsRunning ends the listener loop and makes the accept
    /// and image callbacks return early. Stopping the camera halts new frames. Cancelling the token
    /// ends the client loops. Closing the server socket releases the listener before Join waits for
    /// it. Client sockets are closed last, in the finally block, even if closing or joining throws.
    /// </summary>
    public override void Stop()
    {
        lock (_isRunningLock)
        {
            _logger.LogDebug($"{nameof(JpegStreamServer.Stop)}() start..");

            if (IsRunning)
            {
                IsRunning = false;

                _camera.StopLiveStreaming();
                // cut the oxygen on pending connection loop.
                _stopListeningTokenSource?.Cancel();
                try
                {
                    try
                    {
                        // close the server socket to stop accept thread.
                        _socketServer.Close();
                        _serverThread.Join();
                    }
                    catch (Exception e)
                    {
                        _logger.LogException($"{nameof(JpegStreamServer.Stop)}-try", e);
                    }
                }
                finally
                {
                    lock (_clients)
                    {
                        foreach (var client in _clients)
                        {
                            try
                            {
                                client.Close();
                            }
                            catch (Exception e)
                            {
                                _logger.LogException($"{nameof(JpegStreamServer.Stop)}-finally", e);
                            }
                        }

                        // Emptying the list and dropping the thread reference lets a later Start
                        // begin from a blank state.
                        _clients.Clear();
                        _serverThread = null;
                    }
                }
            }

            _logger.LogDebug($"{nameof(JpegStreamServer.Stop)}() completed");
        }
    }

    /// <summary>
    /// Runs once per accepted connection on its own background thread and receives a NumberedSocket
    /// as its argument.
    /// </summary>
    private void ClientThread(object client)
    {
        // A client that starts while Stop is cancelling returns without sending anything.
        if (_stopListeningTokenSource.IsCancellationRequested)
        {
            _logger.LogDebug($"{nameof(JpegStreamServer)}.{nameof(ClientThread)} - returns immediately; IsCancellationRequested");
            return;
        }

        var numberedSocket = (NumberedSocket)client;

        using var socket = numberedSocket.Socket;
        var frames = 0;

        var second = Now();
        // Target delay in milliseconds between frames. For example, 30 fps gives 1000 / 30 = 33
        // with integer division.
        var baseInterval = 1000 / _fps;
        var interval = baseInterval;

        var seq = 0;

        var isLinux = _systemInformationProvider.IsLinux;

        try
        {
            // The writer owns the network stream, which owns the socket, so disposing the writer
            // when the try block ends closes the connection.
            using var writer = new MjpegWriter(new NetworkStream(socket, ownsSocket: true));
            writer.WriteHeader();

            while (!_stopListeningTokenSource.IsCancellationRequested && socket.Connected)
            {
                // Frames come from the base-class queue fed by the camera callback.
                var currentFrame = Dequeue();

                if (currentFrame == null)
                {
                    Thread.Sleep(CLIENT_SLEEP_ON_NO_QUEUE);
                    Thread.Yield();
                    continue;
                }

                using (currentFrame)
                {
                    var frame = currentFrame;
                    // On Linux the file goes under /dev/shm, a memory-backed filesystem. Elsewhere
                    // it lands in the working directory. The client index in the name keeps the
                    // files of concurrent clients apart.
                    var filename = isLinux ?
                        $"/dev/shm/del_me_{numberedSocket.Index}_{seq++}.jpg" :
                        $"del_me_{numberedSocket.Index}_{seq++}.jpg";

                    try
                    {
                        frame.Save(filename, isLinux);
                    }
                    catch (Exception ex)
                    {
                        _logger.LogException(
                            $"frame.Save {frame.RawData.Length}, {filename}", ex);
                        // A save failure ends only this client's loop, not the server.
                        break;
                    }

                    // seq wraps to zero at the queue size, so each client reuses a fixed set of
                    // file names. For example, with 5 the names cycle from _0 to _4.
                    if (seq >= _maxQueueFrameCount)
                    {
                        seq = 0;
                    }

                    using var fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, FileOptions.DeleteOnClose);
                    try
                    {
                        writer.Write(fileStream);
                    }

                    /*
                     * Catching IOException here, considering it as inevitable and quite expected
                     * when the client drops the connection without letting the server know properly.
                     */ 
                    catch (IOException e)
                    {
                        _logger.LogWarn($"{nameof(JpegStreamServer)}.{nameof(ClientThread)}: Failed sending image through the stream socket - IGNORE, this is expected - Socket already closed/disposed during {nameof(JpegStreamServer.Stop)}() sequence. ({e} - {e.Message})");
                        break;
                    }

                    ++frames; // Track the number of fps, gets reset on each second.

                    // Once per second, the sleep interval is recomputed from the frames actually
                    // sent. With a base of 33 ms, 40 frames gives 33 - 1000 / 40 = 8 ms. 20 frames
                    // gives 33 - 50 = -17, which is clamped to 0, so the loop then sends as fast
                    // as frames arrive. frames is at least 1 here because it was just incremented.
                    if (second < Now()) // dump the frame status per-second.
                    {
                        var rawInterval = baseInterval - 1000 / frames;
                        interval = rawInterval >= 0 ? rawInterval : 0;
                        _logger.LogDebug($"Streamer-Write fps: {frames}, interval: {interval}, debug: {_fps};{rawInterval}");
                        second = Now();
                        frames = 0;
                    }

                    _logger.LogDebug($"{nameof(JpegStreamServer)}.{nameof(ClientThread)}() sent image to {nameof(MjpegWriter)}{(nameof(NetworkStream))}");
                }

                Thread.Sleep(interval);
                Thread.Yield();
            }
        }
        catch (Exception e)
        {
            // Any other error stops the whole server, not only this client.
            _logger.LogException($"{nameof(JpegStreamServer)}.{nameof(ClientThread)} - stop streaming due to exception!", e);
            Stop();
        }
        finally
        {
            // Either callback fails with exception or client disconnects, then remove the socket
            lock (_clients)
            {
                _logger.LogDebug("Disconnected, remove socket from clients");
                // Removes this client by reference, so the same remote endpoint can connect again
                // later.
                _clients.Remove(socket);
            }
        }
    }
    
    /// <summary>
    /// Camera callback. Frames that arrive after Stop has cleared IsRunning are dropped.
    /// </summary>
    private void LiveImageSourceOnImageAvailable(IFrame image)
    {
        if (!IsRunning) return;
        
        Enqueue(image);
    }

    /// <summary>
    /// Whole seconds since the Unix epoch, used only to detect when a new second begins.
    /// </summary>
    private static ulong Now()
    {
        return (ulong)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
    }

    private void ServerThread(object port)
    {
        _logger.LogDebug($"{nameof(JpegStreamServer)}.{nameof(ServerThread)}() start..");

        try
        {
            using Socket socketServer = _socketServer = new (AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

            _socketServer.Bind(new IPEndPoint(IPAddress.Any, (int)port));
            // Allows up to 10 pending connections in the backlog.
            _socketServer.Listen(10);

            _stopListeningTokenSource = new ();

            _logger.LogInfo($"{nameof(JpegStreamServer)}.{nameof(ServerThread)}() started on port {port}.");

            // Keeps at most one BeginAccept outstanding. The accept callback resets it, so the
            // loop issues the next accept.
            var alreadyListening = false;

            while (IsRunning)
            {
                if (!alreadyListening)
                {
                    alreadyListening = true;
                    _logger.LogInfo($"{nameof(JpegStreamServer)}.{nameof(ServerThread)} LISTENING for new connections...");

                    // use server.BeginAccept to make sure pending accepting connection can be canceled.
                    _socketServer.BeginAccept(
                        ar =>
                    {
                        try
                        {
                            // Closing the server socket in Stop also completes a pending accept,
                            // and this check returns before EndAccept is called on a stopped
                            // server.
                            if (!IsRunning)
                            {
                                return;
                            }

                            var server = (Socket)ar.AsyncState;
                            var client = server.EndAccept(ar);

                            var accepted = false;

                            lock (_clients)
                            {
                                // A connection whose remote address and port match an existing client
                                // is not served a second time.
                                foreach (var c in _clients)
                                {
                                    if (client.RemoteEndPoint.ToString() == c.RemoteEndPoint.ToString())
                                    {
                                        accepted = true;
                                        break;
                                    }
                                }

                                if (!accepted)
                                {
                                    _clients.Add(client);

                                    _logger.LogDebug($"{nameof(JpegStreamServer)}.{nameof(ServerThread)} Spawning worker for: {client.RemoteEndPoint}");

                                    var clientThread = ThreadHelper.CreateBgThread(
                                        ClientThread,
                                        $"{nameof(JpegStreamServer)}.Client-{client.RemoteEndPoint}");
                                    // The index comes from a running counter, so the first client
                                    // gets 1. It is used only to keep temporary file names apart.
                                    clientThread.Start(new NumberedSocket(client, Interlocked.Increment(ref _clientIndex)));
                                }
                                else
                                {
                                    _logger.LogDebug($"{nameof(JpegStreamServer)}.{nameof(ServerThread)} Socket already Exists: {client.RemoteEndPoint}");
                                    client.Close();
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            _logger.LogWarn($"{nameof(JpegStreamServer)}.{nameof(ServerThread)}.acceptHandler: IGNORED - " + ex.Message);
                        }
                        finally
                        {
                            alreadyListening = false;
                        }
                    }, _socketServer);
                }

                Thread.Sleep(100);
                Thread.Yield();
            }

            // Close the server so new incoming connection request will get connection refused exception.
            _socketServer.Close(1000);
        }
        catch (Exception ex)
        {
            // Exceptions raised after Stop has cancelled the token come from the socket being
            // closed under this thread, so they are not logged.
            if (_stopListeningTokenSource?.IsCancellationRequested != true)
            {
                // not normal exception raised if IsRunning is true.
                _logger.LogException($"{nameof(JpegStreamServer)}.{nameof(ServerThread)} - {nameof(_stopListeningTokenSource.IsCancellationRequested)}={_stopListeningTokenSource?.IsCancellationRequested}", ex);

                // No listener is left (e.g. the port was taken): the server counts as stopped, so a later Start opens
                // it again. Stop clears IsRunning before it closes the socket, so it is not waited for here.
                if (IsRunning)
                {
                    MiscUtils.TryLockAction(_isRunningLock, TimeSpan.FromSeconds(5), () =>
                    {
                        IsRunning = false;
                        _camera.StopLiveStreaming();
                    });
                }
            }
        }
        finally
        {
            _logger.LogInfo($"{nameof(JpegStreamServer)}.{nameof(ServerThread)} STOPPED LISTENING for new connections");
        }

        _logger.LogDebug($"{nameof(JpegStreamServer)}.{nameof(ServerThread)}() completed");
    }

    /// <summary>
    /// Carries the accepted socket and its index into ClientThread through the single object
    /// parameter that a thread start accepts.
    /// </summary>
    private class NumberedSocket
    {
        public NumberedSocket(Socket socket, int index)
        {
            Socket = socket;
            Index = index;
        }

        public int Index { get; }

        public Socket Socket { get; }
    }
}
