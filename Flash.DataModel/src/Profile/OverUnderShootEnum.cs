namespace Flash.DataModel.Profile;

public enum OverUnderShootEnum
{
    None,
    Idle,
    Overshoot,
    Undershoot
}
