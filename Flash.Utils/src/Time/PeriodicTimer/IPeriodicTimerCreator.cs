namespace Flash.Utils.Time.PeriodicTimer
{
    public interface IPeriodicTimerCreator
    {
        PeriodicTimerWrapper CreateTimer(int periodInSecond);
    }
}
