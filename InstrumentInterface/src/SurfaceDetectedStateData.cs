/*
 * Data-contract record answering a surface-detection query with an eResultCode and a byte enum
 * whose values 0 and 1 mean not detected and detected; the constructor passes its eDevice to the
 * DeviceData base constructor.
 */
#region

using System.Runtime.Serialization;

#endregion

namespace InstrumentInterface {
    [DataContract] // defines Serializable object
    public class SurfaceDetectedStateData : DeviceData {
        public enum eSurfaceDetectedState : byte {
            FALSE = 0,
            TRUE = 1,
        } //end enum


        public SurfaceDetectedStateData(eDevice device) : base(device) {
        }

        [DataMember]
        public eResultCode ResultCode {
            get;
            set;
        }

        [DataMember]
        public eSurfaceDetectedState surfaceDetected { get; set; }
    } //end class SurfaceDetectedStateData
} //end namespace InstrumentInterface
