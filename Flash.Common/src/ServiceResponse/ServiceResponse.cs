/*
 * Wraps the result of a service call in a result code, and the generic subclass adds a typed
 * payload and a property name for validation errors. Both are data contracts, so only members
 * marked DataMember (Code, PropertyName, Payload) are serialized. The payload-only constructor
 * always sets Code to Ok, and the code-only constructor leaves Payload at its type default.
 */
using System.Runtime.Serialization;

namespace Flash.Common.ServiceResponse
{
    [DataContract]
    public class ServiceResponse : IServiceResponse
    {
        public ServiceResponse()
            : this(ServiceResponseCode.Ok)
        {
        }

        public ServiceResponse(ServiceResponseCode code)
        {
            Code = code;
        }

        /// <summary>
        /// The protected setter lets subclasses change the code after construction, while outside
        /// callers can only read it.
        /// </summary>
        [DataMember]
        public ServiceResponseCode Code { get; protected set; }

        public override string ToString()
        {
            return $"Code: {Code}";
        }
    }

    [DataContract]
    public class ServiceResponse<TPayloadType> : ServiceResponse
    {
        /// <summary>
        ///     This constructor allows custom creation of the response object.
        /// </summary>
        /// <param name="code">General result code</param>
        /// <param name="payload">Result data</param>
        public ServiceResponse(ServiceResponseCode code, TPayloadType payload)
            : base(code)
        {
            Payload = payload;
        }

        /// <summary>
        ///     This is a constructor intended for error codes.
        /// </summary>
        /// <param name="code">General result code</param>
        public ServiceResponse(ServiceResponseCode code)
            : base(code)
        {
            // A failed response carries no result data, so ServiceResponse<int>(code).Payload is 0
            // and a reference payload is null.
            Payload = default(TPayloadType);
        }

        /// <summary>
        ///     This constructor should be used in general only in case of result code "Ok".
        /// </summary>
        /// <param name="payload">Result data</param>
        public ServiceResponse(TPayloadType payload)
            : base(ServiceResponseCode.Ok)
        {
            Payload = payload;
        }

        /// <summary>
        ///     Field contains the property name in case the response model is validated against its model.
        ///     Its value is used by the Windows UI to scroll to the right textbox/combobox/checkbox. An empty string indicates that the value cannot
        ///     be mapped to some UI data.
        /// </summary>
        [DataMember]
        public string PropertyName { get; protected set; }

        /// <summary>
        ///     Field contains the service function's result.
        /// </summary>
        [DataMember]
        public TPayloadType Payload { get; protected set; }

        /// <summary>
        ///     This constructor allows setting the fields of the object.
        /// </summary>
        /// <param name="code">General result code</param>
        /// <param name="payload">Result data</param>
        /// <param name="propertyName">Indication of the properties name in validation errors</param>
        public ServiceResponse(ServiceResponseCode code, TPayloadType payload, string propertyName)
            : this(code, payload)
        {
            // Chains through the (code, payload) constructor so Payload is set first; every other
            // constructor leaves PropertyName null, not empty.
            PropertyName = propertyName;
        }

        public override string ToString()
        {
            // Interpolation prints a null PropertyName or Payload as nothing after its label, and
            // any other payload through its own ToString.
            return $"Code: {Code}; PropertyName: {PropertyName}; Payload: {Payload}";
        }
    }
}
