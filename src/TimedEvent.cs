/*
 * Wall-clock stopwatch on DateTime.Now: secondsSinceUpdate gives the seconds since construction or
 * the last Reset.
 */
using System;

public class TimedEvent
{
    DateTime lastTime = DateTime.Now;

    public TimedEvent()
    {
        Reset();
    }

    public double secondsSinceUpdate
    {
        get { return (DateTime.Now - lastTime).TotalSeconds; }
    }

    public void Reset()
    {
        lastTime = DateTime.Now;
    }
}
