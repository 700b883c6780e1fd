namespace Talbetra.Flash.Driver.Sensor
{
    public enum SensorTypes
    {
        TeldedexPlateDrawer,
        TeldedexPlateModule,
        TeldedexPlateSealing,
        TeldedexPlateTeaching,
        WellDetection,
        FixtureHeight,
        TrueFalseSimulator
    }
}
