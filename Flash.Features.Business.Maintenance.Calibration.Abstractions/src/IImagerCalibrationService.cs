using Flash.Common.Coordinate;
using Flash.Common.ServiceResponse;
using Flash.DataModel.Microplate;
using Flash.DataModel.Service;
using Flash.Features.Business.Maintenance.Calibration.Abstractions.Models;

namespace Flash.Features.Business.Maintenance.Calibration.Abstractions;

/// <summary>
/// Camera-to-hand calibration of the imager with a calibration plate, and the camera settings it uses.
/// </summary>
public interface IImagerCalibrationService
{
    ServiceResponseCode MovePlateToImager(string barcode);

    ServiceResponseCode StartLiveStreaming(int port);

    ServiceResponseCode StopLiveStreaming();

    ServiceResponseCode ReturnPlateFromImager(string barcode);

    ServiceResponseCode MoveHand(float positionX, float positionY, float positionZ);

    Position3D MoveHand(WellCorner wellCorner);

    Position3D MoveHand(MicroplatePos microplatePos);

    string[] GetCalibrationWellName(string barcode);

    ServiceResponse<ImagerCalibrationOutput> UpdateHandTuningValue(Position3D[] handPos);

    double FindFocus();

    ServiceResponseCode InitializeCalibration();

    string GetCurrentPlateBarcode();

    ServiceResponseCode SetGain(float gain);

    ServiceResponseCode SetExposure(float exposure);

    ServiceResponseCode ChangeFilter(string ledFilter, string camFilter);

    ServiceResponseCode TurnLightSourcePowerOn();

    ServiceResponseCode TurnLightSourcePowerOff();

    ServiceResponseCode SetLightSourcePower(int relativePower);

    double FindFocusSingleCapture();

    ServiceResponseCode SingleCapture(ImagerSingleCaptureData imagerSingleCaptureData);

    double GetLightSourcePower();

    string GetImagerModuleName();

    AutoFocusSettings GetAutoFocusSettings();

    ServiceResponseCode HomeHand();
}
