namespace Flash.DataModel.Norvolio.Enums;

public enum ServiceConnectionStatus
{
    Disconnected,
    Connected
}
