namespace IrasBasic
{
    /// <summary>
    /// Direction of an event as the box sends it in isOutGoing: "0" for an incoming event
    /// (the adapters show only those as alarms).
    /// </summary>
    internal enum IsOutGoingEnum
    {
        Comming = 0
    }
}
