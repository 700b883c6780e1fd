namespace Talbetra.Flash.Driver.Sensor;

public enum SensorTypes
{
    TeldedexPlateModule,
    TeldedexPlateTeaching,
    TeldedexPlateDrawer,
    TeldedexPlateSealing,
    TrueFalseSimulator,
    WellDetection,
    FixtureHeight,
}
