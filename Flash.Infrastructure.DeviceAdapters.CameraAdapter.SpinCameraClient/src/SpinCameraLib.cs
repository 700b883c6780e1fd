/*
 * Drives a separate camera service process over one TCP connection, using a request/response
 * framing. Each request is an int command code followed by parameters, and each reply starts with
 * an int status that may be followed by a marshaled struct or a raw byte payload. Create starts
 * the service through systemctl, and InitializeConnection must then be called before any command,
 * because the socket fields stay null until then. Every exchange holds _sync so that replies are
 * read by the caller that sent the request. Once the socket is closed, _systemClosed makes a later
 * Close kill the process instead of attempting a graceful shutdown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Flash.Infrastructure.DeviceAdapters.CameraAdapter.Abstraction.Settings;
using Flash.Infrastructure.DeviceAdapters.CameraAdapter.SpinCameraClient.Dto;
using Flash.Utils.Processes;
using Talbetra.Flash.Common.Logger;

namespace Flash.Infrastructure.DeviceAdapters.CameraAdapter.SpinCameraClient
{
    /// <summary>
    /// Public methods return the service's status code rather than throwing on a non-success reply,
    /// while socket errors and short reads surface as exceptions.
    /// </summary>
    public sealed class SpinCameraLib
    {
        /// <summary>
        /// Used both in log text and as the process name that KillCameraService passes to killall.
        /// </summary>
        public const string PROCESS_NAME = "SpinCamera.App";

        private readonly ICSWLogger _logger;
        private readonly CameraSettings _cameraSettings;

        /// <summary>
        /// Guards one whole request/response exchange. The lock is reentrant, so GetParamString can
        /// hold it across GetCommand, which takes it again, and the read of the trailing payload.
        /// </summary>
        private readonly object _sync = new object();
        /// <summary>
        /// Assigned only by TryConnect and disposed by CloseSocket; null until InitializeConnection
        /// has succeeded.
        /// </summary>
        private TcpClient _client;
        private NetworkStream _stream;
        /// <summary>
        /// Set by CloseSocket and by Close's kill path and read by Close, possibly from another
        /// thread, hence volatile.
        /// </summary>
        private volatile bool _systemClosed;

        #region Commands

        /// <summary>
        /// With no parameters, SetCommand sends the command code followed by an int 0 and then
        /// reads the int status.
        /// </summary>
        public int BeginAcquisition()
        {
            return SetCommand(SpinCameraCommand.BeginAcquisitionCommand);
        }

        public int EndAcquisition()
        {
            return SetCommand(SpinCameraCommand.EndAcquisitionCommand);
        }

        public int Execute(string param)
        {
            return SetCommand(SpinCameraCommand.ExecuteCommand, param);
        }

        /// <summary>
        /// The lock spans both the header read and the payload read, so another thread cannot send
        /// a request between them and steal the payload bytes. On a non-success status no payload
        /// is read and output is null.
        /// </summary>
        public int GetParamString(string param, out string output)
        {
            lock (_sync)
            {
                SpinCameraParamString result = GetCommand<SpinCameraParamString>(SpinCameraCommand.GetParamStringCommand, param, out int state);
                if (state != SpinCameraOperationResult.OperationSuccess)
                {
                    output = null;
                    return state;
                }

                // The reply header carries the payload length; exactly that many further bytes
                // follow in the same reply and are decoded with Encoding.Default.
                byte[] data = ReadResult((int) result.Length);
                output = Encoding.Default.GetString(data);
                return SpinCameraOperationResult.OperationSuccess;
            }
        }

        public int SetParamEnumeration(string param, string name)
        {
            return SetCommand(SpinCameraCommand.SetParamEnumerationCommand, param, name);
        }

        /// <summary>
        /// Same exchange as GetParamString with a different command code; output is overwritten on
        /// both success and failure.
        /// </summary>
        public int GetParamEnumeration(string param, ref string output)
        {
            lock (_sync)
            {
                SpinCameraParamString result = GetCommand<SpinCameraParamString>(SpinCameraCommand.GetParamEnumerationCommand, param, out int state);
                if (state != SpinCameraOperationResult.OperationSuccess)
                {
                    output = null;
                    return state;
                }

                byte[] data = ReadResult((int) result.Length);
                output = Encoding.Default.GetString(data);
                return SpinCameraOperationResult.OperationSuccess;
            }
        }

        public int SetParamInteger(string param, uint value)
        {
            return SetCommand(SpinCameraCommand.SetParamIntegerCommand, param, value);
        }

        public int SetParamFloat64(string param, double value)
        {
            return SetCommand(SpinCameraCommand.SetParamFloat64Command, param, value);
        }

        public int SetParamBoolean(string param, bool value)
        {
            return SetCommand(SpinCameraCommand.SetParamBooleanCommand, param, value);
        }

        /// <summary>
        /// The timeout travels as a decimal string, for example 500 becomes "500" and is sent as a
        /// 4-byte length followed by '5','0','0',0. On a non-success status result is the default
        /// struct.
        /// </summary>
        public int Grab(ref SpinCameraParamImage result, int timeoutMs)
        {
            result = GetCommand<SpinCameraParamImage>(SpinCameraCommand.GrabCommand, timeoutMs.ToString("D"), out int state);
            return state;
        }

        /// <summary>
        /// Reply layout is an int status, then on success an 8-byte ulong size, then that many
        /// image bytes. On failure only the status is read and result is an empty array.
        /// </summary>
        public int Retrieve(ref byte[] result)
        {
            lock (_sync)
            {
                _logger.LogInfo("Enter, start retrieve");
                byte[] buffer = new byte[0];

                WriteCommand(SpinCameraCommand.RetrieveCommand);
                WriteCommand(0); //This is just to follow the new communication protocol.

                int state = ReadResult<int>();
                if (state == SpinCameraOperationResult.OperationSuccess)
                {
                    // The ulong is narrowed to int, so ReadResult allocates a buffer of that size
                    // and reads exactly that many bytes.
                    var size = (int) ReadResult<ulong>();
                    buffer = ReadResult(size);
                }

                result = buffer;
                return state;
            }
        }

        /// <summary>
        /// Graceful shutdown runs on the thread pool and gets ParameterTimeout milliseconds. If the
        /// wait expires or Shutdown reports failure, the process is killed. Shutdown closes the
        /// socket in its finally block, which also sets _systemClosed.
        /// </summary>
        public void Close()
        {
            if (_systemClosed)
            {
                int killResult = KillCameraService();
                _logger.LogInfo($"System was already closed, killing error code: {killResult}.");
            }
            else
            {
                _logger.LogInfo($"Shutting down Spincamera.App service");
                var shutdownTask = Task.Run(Shutdown);
                // Task.Wait returns false on timeout without stopping the task, so Shutdown may
                // still be running when the kill is issued.
                bool shutdownWaitResult = shutdownTask.Wait(_cameraSettings.ParameterTimeout);
                if (shutdownWaitResult && shutdownTask.Result)
                {
                    _logger.LogInfo("Spin camera server shutdown completed.");
                }
                else
                {
                    _logger.LogError("Could not gracefully shutdown camera service, so we will killing it.");
                    KillCameraService(); 
                    _systemClosed = true;
                }
            }
            
        }

        /// <summary>
        /// The systemctl exit code is only logged, and an instance is returned whatever it is. No
        /// connection is opened here; the caller must follow with InitializeConnection.
        /// </summary>
        public static SpinCameraLib Create(CameraSettings cameraSettings, ICSWLogger logger)
        {
            logger.LogInfo($"Starting the camera service.");
            
            int result = ProcessUtility.RunProcessAsSuperUser("systemctl", $"start {cameraSettings.TCPServiceName}", out string _);
            logger.LogInfo($"The camera service was started, error code: {result}.");
            return new SpinCameraLib(cameraSettings, logger);
        }

        /// <summary>
        /// Sends SIGKILL, with super-user rights, to every process named PROCESS_NAME and returns
        /// killall's exit code. Being static, it needs no instance or connection.
        /// </summary>
        public static int KillCameraService()
        {
            int result = ProcessUtility.RunProcessAsSuperUser("killall", $"-s SIGKILL {PROCESS_NAME}", out string _);
            return result;
        }

        
        public int CheckParamExist(string param, out SpinCameraParamBoolean result)
        {
            result = GetCommand<SpinCameraParamBoolean>(SpinCameraCommand.CheckParamExistCommand, param, out int state);
            return state;
        }

        
        /// <summary>
        /// GetCommand returns a default struct on failure. With the flag set, NodeNotAvailable and
        /// NodeNotReadable are turned into success with Value false, so the caller cannot tell them
        /// apart from a real false.
        /// </summary>
        public int GetParamBoolean(string param, ref SpinCameraParamBoolean result, bool ignoreNotAvailableOrNotReadable = false)
        {
            result = GetCommand<SpinCameraParamBoolean>(SpinCameraCommand.GetParamBooleanCommand, param, out int state);
            if (ignoreNotAvailableOrNotReadable && 
                (state == SpinCameraOperationResult.NodeNotAvailable || state == SpinCameraOperationResult.NodeNotReadable))
            {
                result.Value = false; // anyway it is not available or readable
                return SpinCameraOperationResult.OperationSuccess;
            }
            
            return state;
        }

        public int GetParamInteger(string param, ref SpinCameraParamInteger result)
        {
            result = GetCommand<SpinCameraParamInteger>(SpinCameraCommand.GetParamIntegerCommand, param, out int state);
            return state;
        }

        /// <summary>
        /// With the flag set, an unavailable or unreadable node comes back as success with Value,
        /// Min and Max all NaN, which callers can test with double.IsNaN.
        /// </summary>
        public int GetParamFloat64(string param, ref SpinCameraParamFloat64 result, bool ignoreNotAvailableOrNotReadable = false)
        {
            result = GetCommand<SpinCameraParamFloat64>(SpinCameraCommand.GetParamFloat64Command, param, out int state);
            if (ignoreNotAvailableOrNotReadable &&
                (state == SpinCameraOperationResult.NodeNotAvailable || state == SpinCameraOperationResult.NodeNotReadable))
            {
                result = new SpinCameraParamFloat64
                {
                    Value = double.NaN,
                    Min = double.NaN,
                    Max = double.NaN
                };
                return SpinCameraOperationResult.OperationSuccess;
            }

            return state;
        }
        
        /// <summary>
        /// Throws only when an existing client reports Connected; otherwise it starts the retrying
        /// connect loop.
        /// </summary>
        public void InitializeConnection()
        {
            if (_client?.Connected ?? false)
            {
                throw new InvalidOperationException("The connection was already established, a new connection cannot be made!");
            }
            
            EstablishConnectionToCameraService();
        }
        
        #endregion

        /// <summary>
        /// Private, so instances come only from Create.
        /// </summary>
        private SpinCameraLib(CameraSettings cameraSettings, ICSWLogger logger)
        {
            _logger = logger;
            _logger.LogInfo("Enter");
            _cameraSettings = cameraSettings;
            
        }
        
        #region Socket communication
        /// <summary>
        /// Each attempt runs under _sync. A SocketException is retried after
        /// RetryConnectionMilliseconds until the elapsed time exceeds
        /// InitConnectTimeoutMilliseconds, and then it is rethrown. With 5000 and 1000, attempts
        /// happen at about 0, 1, 2, 3, 4 and 5 seconds, and the failure after 5000 ms is rethrown.
        /// Other exception types escape on the first attempt.
        /// </summary>
        private void EstablishConnectionToCameraService()
        {
            _logger.LogInfo($"Start initializing a connection to {PROCESS_NAME} service with timeout {_cameraSettings.InitConnectTimeoutMilliseconds}ms.");
            var stopwatch = Stopwatch.StartNew();
            while (true)
            {
                try
                {
                    lock (_sync)
                    {
                        TryConnect();
                        _logger.LogInfo($"The connection to {PROCESS_NAME} service has been established within {stopwatch.Elapsed.TotalSeconds}seconds.");
                        return;
                    }
                }
                catch (SocketException x)
                {
                    if (stopwatch.ElapsedMilliseconds > _cameraSettings.InitConnectTimeoutMilliseconds)
                    {
                        _logger.LogError("Cannot establish a connection to SpinCamera.App, no mor retry!", x);
                        throw;
                    }

                    _logger.LogWarn($"Cannot establish a connection to {PROCESS_NAME}." +
                        $"The retry attempt to establish a connection will occur within {_cameraSettings.RetryConnectionMilliseconds}ms.");
                    Thread.Sleep(_cameraSettings.RetryConnectionMilliseconds);
                }
            }
        }

        private void TryConnect()
        {
            // The host/port constructor connects synchronously and throws SocketException when the
            // service is not listening yet, which drives the retry loop. LingerOption(true, 0)
            // makes Dispose reset the connection at once instead of waiting for unsent data.
            _client = new TcpClient(_cameraSettings.TCPServerIP, _cameraSettings.TCPServerPort)
            {
                ReceiveTimeout = _cameraSettings.ParameterTimeout,
                SendTimeout = _cameraSettings.ParameterTimeout,
                LingerState = new LingerOption(true, 0)
            };
            _stream = _client.GetStream();
            
            _logger.LogInfo($"Setting timeout on stream to {_cameraSettings.ParameterTimeout}.");
            // Stream reads and writes that exceed ParameterTimeout milliseconds throw IOException,
            // which ReceiveTcpMessage and SendTcpMessage turn into a closed socket.
            _stream.WriteTimeout = _cameraSettings.ParameterTimeout;
            _stream.ReadTimeout = _cameraSettings.ParameterTimeout;
            
            _logger.LogInfo("TCP Server connected");
            _logger.LogInfo($"{GetClientInfo()}");
            _logger.LogInfo($"{GetStreamInfo()}");
        }

        /// <summary>
        /// The dynamic parameters pick the WriteCommand overload at run time: a string goes out
        /// length-prefixed, while uint, double or bool go out as raw marshaled bytes. For example,
        /// SetParamInteger("Width", 640) sends the command int, the int 6 and "Width\0", then 4
        /// bytes for 640, and then reads a 4-byte status.
        /// </summary>
        private int SetCommand(SpinCameraCommand command, dynamic param1 = null, dynamic param2 = null)
        {
            lock (_sync)
            {
                _logger.LogDebug($"SetCommand {command} => {param1}, {param2}");
                WriteCommand(command);
                // When no first parameter is given, an int 0 fills its position, as Retrieve does,
                // so the server always finds a first parameter.
                if (param1 == null)
                {
                    WriteCommand(0);
                }
                else
                {
                    WriteCommand(param1);
                }

                if (param2 != null)
                {
                    WriteCommand(param2);
                }

                int result = ReadResult<int>();
                if (result != SpinCameraOperationResult.OperationSuccess)
                {
                    _logger.LogDebug($"SetCommand {command} => {param1}, {param2} returned non success result: {result}.");
                }
                return result;
            }
        }

        /// <summary>
        /// Sends the command and one length-prefixed string, then reads the int status. Only on
        /// success does it read Marshal.SizeOf&lt;T&gt;() more bytes into T; otherwise it returns a
        /// default T and reads nothing more. Callers whose reply has a further payload must read it
        /// while still holding _sync.
        /// </summary>
        private T GetCommand<T>(SpinCameraCommand command, string param, out int state) where T : struct
        {
            lock (_sync)
            {
                _logger.LogDebug($"GetCommand {command} => {param}.");

                var result = new T();

                WriteCommand(command);
                WriteCommand(param);

                int executionResult = ReadResult<int>();

                if (executionResult == SpinCameraOperationResult.OperationSuccess)
                {
                    result = ReadResult<T>();
                }
                else
                {
                    _logger.LogWarn($"GetCommand {command} => ({param}) returned non success result: {executionResult}.");
                }

                state = executionResult;

                _logger.LogDebug($"GetCommand {command} => {param}, execution command result: {executionResult}, command returned value: {result}.");
                return result;
            }
        }

        /// <summary>
        /// EndAcquisition must succeed before ShutdownCommand is sent. Exceptions are logged and
        /// swallowed so the task completes with false rather than faulting, which keeps
        /// shutdownTask.Result in Close from throwing. The finally block closes the socket in every
        /// case.
        /// </summary>
        private bool Shutdown()
        {
            _logger.LogInfo("Shutting down the camera.");
            try
            {
                int result = EndAcquisition();
                _logger.LogInfo($"End camera acquisition. result: {result}");

                if (result != SpinCameraOperationResult.OperationSuccess)
                {
                    return false;
                }

                result = SetCommand(SpinCameraCommand.ShutdownCommand);
                _logger.LogInfo($"Shutdown command sent. result: {result}");
                return result == SpinCameraOperationResult.OperationSuccess;
            }
            catch (Exception x)
            {
                _logger.LogError("Error occurred while shutting down camera", x);
            }
            finally
            {
                CloseSocket();
            }
            return false;
        }

        private void WriteCommand(SpinCameraCommand value)
        {
            _logger.LogInfo($"Start sending type: {nameof(SpinCameraCommand)}, value: {value}");
            // The enum travels as its int value.
            byte[] message = MarshalUtils.GetBytes((int)value);
            SendTcpMessage(message);
            _logger.LogInfo($"End sending type: {nameof(SpinCameraCommand)}, value: {value}. Length = {message.Length}");
        }

        /// <summary>
        /// Framing is an int byte count that includes the terminating NUL, followed by the encoded
        /// bytes; an empty string is sent as count 1 and a single 0 byte.
        /// </summary>
        private void WriteCommand(string value)
        {
            _logger.LogInfo($"Start sending type: string, value: " + value);
            byte[] message = Encoding.Default.GetBytes(value + '\0');
            int size = message.Length;
            WriteCommand(size);
            SendTcpMessage(message);
            _logger.LogDebug($"End sending type: string, value: {value}. Length = {size}");
        }

        /// <summary>
        /// Raw marshaled bytes with no length prefix, so both sides must agree on the size of T.
        /// </summary>
        private void WriteCommand<T>(T value) where T : struct
        {
            _logger.LogInfo($"Start sending type: {typeof(T).Name}, value: {value}");
            byte[] message = MarshalUtils.GetBytes(value);
            SendTcpMessage(message);
            _logger.LogDebug($"End sending type: {typeof(T).Name}, value: {value}. Length = {message.Length}");
        }

        private T ReadResult<T>() where T : struct
        {
            // Reads exactly as many bytes as the marshaled size of T, for example 4 for int and 8
            // for ulong, then converts them.
            return MarshalUtils.FromBytes<T>(ReadResult(Marshal.SizeOf<T>()));
        }

        /// <summary>
        /// Stream.Read may return fewer bytes than asked, so it loops, requesting only the
        /// remaining count each time. For example, with 8 expected and 5 arriving first, the next
        /// request is for 3. A zero return means the peer closed the connection and ends the loop.
        /// An expectedSize of 0 skips the loop and returns an empty array.
        /// </summary>
        private byte[] ReadResult(int expectedSize)
        {
            _logger.LogDebug($"Start read {expectedSize} bytes.");
            var buffer = new byte[expectedSize];
            var result = new List<byte>();

            int read = 0;
            try
            {
                bool eof = false;
                while (read < expectedSize && !eof)
                {
                    // The buffer is refilled from offset 0 on every pass, and only its first
                    // readResult bytes are appended, so earlier chunks are not overwritten in the
                    // result.
                    int readResult = ReceiveTcpMessage(buffer, expectedSize - read);
                    _logger.LogDebug($"Bytes received: {readResult}");
                    if (readResult == 0)
                    {
                        eof = true;
                        _logger.LogDebug($"ReadResult EOF => size={expectedSize}, totalRead={read}");
                    }
                    else if (readResult < 0)
                    {
                        throw new InvalidOperationException($"Read syscall error (return value: {readResult})");
                    }

                    result.AddRange(buffer.Take(readResult));
                    read += readResult;
                }

                if (read == expectedSize)
                {
                    _logger.LogDebug($"End reading ({read} bytes). Requested read size ({expectedSize} bytes)");
                }
                else
                {
                    // A connection closed before all bytes arrived ends here. The catch below logs
                    // the exception and rethrows it unchanged.
                    throw new InvalidOperationException($"End reading ({read} bytes) differs with requested read size ({expectedSize} bytes)");
                }
            }
            catch (Exception e)
            {
                _logger.LogError($"Exception: " + e.Message, e);
                throw;
            }

            return result.ToArray();
        }

        /// <summary>
        /// On a write failure it logs the client and stream state, closes the socket, which sets
        /// _systemClosed, and rethrows. A later Close then goes straight to killing the process.
        /// </summary>
        private void SendTcpMessage(byte[] data)
        {
            try
            {
                _stream.Write(data, 0, data.Length);
            }
            catch (Exception e)
            {
                _logger.LogError("An error occurred while Write to socket.", e);
                _logger.LogInfo($"{GetClientInfo()}");
                _logger.LogInfo($"{GetStreamInfo()}");
                CloseSocket();
                throw;
            }
            
        }

        /// <summary>
        /// Mirrors SendTcpMessage. A read timeout surfaces as an exception here, so a timed-out
        /// request also closes the socket.
        /// </summary>
        private int ReceiveTcpMessage(byte[] data, int size)
        {
            try
            {
                int readResult = _stream.Read(data, 0, size);
                return readResult;
            }
            catch (Exception e)
            {
                _logger.LogError("An error occurred while reading from socket.", e);
                _logger.LogInfo($"{GetClientInfo()}");
                _logger.LogInfo($"{GetStreamInfo()}");
                CloseSocket();
                throw;
            }
           
        }
        #endregion
       
        #region Cleanup

        /// <summary>
        /// The stream is disposed before the client, each inside its own SafeCall so that a failure
        /// in the first does not skip the second. _systemClosed is set even if both fail.
        /// </summary>
        private void CloseSocket()
        {
            _logger.LogInfo("Closing socket to camera service.");

            SafeCall(() => {
                int hash = _stream.GetHashCode();
                _logger.LogInfo($"Start closing stream {hash}.");
                _stream?.Dispose();
            });

            SafeCall(() => {
                int hash = _client.GetHashCode();
                _logger.LogInfo($"Start closing client {hash}.");
                _client?.Dispose();
                });

            _systemClosed = true;

            _logger.LogInfo("Camera socket connection has been closed.");
        }

        /// <summary>
        /// Logs and swallows every exception from the action; used only for cleanup steps whose
        /// failure must not stop the rest.
        /// </summary>
        private void SafeCall(Action action)
        {
            try
            {
                action.Invoke();
            }
            catch (Exception e)
            {
                _logger.LogError("An error occurred:", e);
            }
        }
        
        /// <summary>
        /// Builds a diagnostic line for logging only. Any property that throws, for example on a
        /// disposed socket, yields an empty string and a warning.
        /// </summary>
        private string GetClientInfo()
        {
            try
            {
                return $"Camera TcpClient info (hash:{_client.GetHashCode()}): " +
                    $"Received data:{_client.Available}, " +
                    $"Connected: {_client.Connected}, " +
                    $"BlockingMode:{_client.Client.Blocking}, " +
                    $"TtlTime:{_client.Client.Ttl}, " +
                    $"NoDelay:{_client.NoDelay}, " +
                    $"ExclusiveAddressUse:{_client.ExclusiveAddressUse}, " +
                    $"ReceiveBufferSize:{_client.ReceiveBufferSize}, " +
                    $"ReceiveTimeout:{_client.ReceiveTimeout}, " +
                    $"SendTimeout:{_client.SendTimeout} " +
                    $"LingerState:({_client.LingerState?.Enabled}, {_client.LingerState?.LingerTime}), ";
            }
            catch (Exception x)
            {
                _logger.LogWarn($"One of property throws exception {x}");
                return string.Empty;
            }
        }

        /// <summary>
        /// Same pattern as GetClientInfo; DataAvailable reports whether unread bytes are waiting on
        /// the socket.
        /// </summary>
        private string GetStreamInfo()
        {
            try
            {
                return $"Stream info (hash: {_stream.GetHashCode()}): " +
                    $"DataAvailable: { _stream.DataAvailable}";
            }
            catch (Exception x)
            {
                _logger.LogWarn($"One of property throws exception {x}");
                return string.Empty;
            }
        }
        #endregion
    }
}
