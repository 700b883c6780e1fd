namespace Flash.Utils.Processes
{
    public enum ProcessState
    {
        Running,
        InterruptableWait,
        UninterruptableDiskWait,
        Zombie,
        Traced,
        Paging
    }
}
