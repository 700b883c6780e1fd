using System;
using InstrumentInterface;

namespace InstrumentFunctions.Command
{
    /// <summary>
    /// Base class of instrument commands that build a request and parse the response.
    /// </summary>
    /// <typeparam name="TData">The type of the data.</typeparam>
    internal abstract class AbstractCommand<TData> : IInstrumentCommand, ICommand
        where TData : DeviceData
    {
        protected const int MIN_REQUEST_SIZE = 3;
        protected const string IF_Lib = LibraryManager.IF_LOG_PREFIX;
        protected const string m_ControllerLibName = LibraryManager.IF_LOG_PREFIX;
        protected readonly string m_Source = LibraryManager.IF_LOG_PREFIX;

        protected static IInstrumentLogger m_logger => Logging.Logger.Instance;
        protected readonly TData data;

        protected readonly MessageLength requestLength;
        protected readonly MessageLength responseLength;


        /// <summary>
        /// Gets the device identifier.
        /// </summary>
        /// <value>The device identifier.</value>
        public eDevice Device => data.deviceID;

        /// <summary>
        /// Gets the device ID.
        /// </summary>
        /// <value>The device identifier.</value>
        public int DeviceID => (ushort)Device;

        /// <summary>
        /// Gets the opcode.
        /// </summary>
        /// <value>
        /// The opcode.
        /// </value>
        public Opcode Opcode { get; }

        /// <summary>
        /// Gets the request.
        /// </summary>
        /// <value>
        /// The request.
        /// </value>
        public byte[] Request => BuildRequest();

        /// <summary>
        /// Gets the length of the response.
        /// </summary>
        /// <value>
        /// The length of the response.
        /// </value>
        public int ResponseLength => (byte)responseLength;

        /// <summary>
        /// Gets the length of the request.
        /// </summary>
        /// <value>
        /// The length of the request.
        /// </value>
        protected int RequestLength => (byte)requestLength;


        /// <summary>
        /// Initializes a new instance of the <see cref="AbstractCommand{TData}"/> class.
        /// </summary>
        /// <param name="opcode">The opcode.</param>
        /// <param name="requestLength">Length of the request.</param>
        /// <param name="responseLength">Length of the response.</param>
        /// <param name="data">The data.</param>
        protected AbstractCommand(Opcode opcode, MessageLength requestLength,
            MessageLength responseLength, TData data)
        {
            this.Opcode = opcode;
            this.requestLength = requestLength;
            this.responseLength = responseLength;
            this.data = data;
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        /// <returns>The result of the generic command.</returns>
        public virtual int Execute()
        {
            return (int)LibraryManager.m_Instance.GenericCommand(this);
        }

        /// <summary>
        /// Parses the response.
        /// </summary>
        /// <param name="bData">The b data.</param>
        /// <returns>The result of parsing.</returns>
        public abstract eRETURN_VALUES ParseResponse(byte[] bData);

        /// <summary>
        /// Parses the response control.
        /// </summary>
        /// <returns>Always <see cref="eRETURN_VALUES.ESUCCESS"/>.</returns>
        public virtual eRETURN_VALUES ParseResponseControl()
        {
            m_logger.LogError($"{nameof(IF_Lib)} [{this.Device}] - No behavior defined for opcode {this.Opcode}");

            return eRETURN_VALUES.ESUCCESS;
        }

        /// <summary>
        /// Fills the request.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <exception cref="System.MethodAccessException"></exception>
        protected virtual void FillRequest(byte[] request)
        {
            throw new MethodAccessException($"{nameof(IF_Lib)} - Excpected that command {nameof(Opcode)} had overriden {nameof(FillRequest)}.");
        }

        /// <summary>
        /// Builds the request.
        /// </summary>
        /// <returns>The request bytes, or null on failure.</returns>
        private byte[] BuildRequest()
        {
            try
            {
                byte[] request = new byte[this.RequestLength];

                request[0] = checked((byte)(((ushort)Opcode & 0xFF00) >> 8));
                request[1] = checked((byte)((ushort)Opcode & 0xFF));

                LibraryManager.m_Instance.IncrementMessageCounter();
                request[2] = LibraryManager.m_Instance.GetCurrentMessageCounter();

                if (this.RequestLength > MIN_REQUEST_SIZE)
                {
                    this.FillRequest(request);
                }

                return request;
            }
            catch (Exception ex)
            {
                m_logger.LogException(ex);
                return null;
            }
        }
    }
}
