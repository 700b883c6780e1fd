/*
 * Option sets for sequence steps; ScannerAction starts at 1, so 0 names no member.
 */
namespace Flash.Configuration.Sequence;

public enum ScannerAction
{
    StartScanner = 1,
    StopScanner = 2
}

public enum TwoStatePosition
{
    Home,
    Open,
    Close,
    Active,
    Inactive,
    InactiveAndActive
}

public enum WaitUntilDoneSequence
{
    NoWait,
    WaitUntilDone
}
