// Stand-in for UnbiasedNtpTime: the device clock, as there is no network time. timeOffset is the
// gap in seconds between the device clock and the trusted one.
using System;

public class UnbiasedNtpTime
{
    static UnbiasedNtpTime instance;

    public static UnbiasedNtpTime Instance
    {
        get { return instance ?? (instance = new UnbiasedNtpTime()); }
    }

    public double timeOffset;

    /// <summary>Told whether the time is from the network: never here.</summary>
    public Action<bool> UpdateNtpTimeAction;

    public DateTime Now()
    {
        return DateTime.Now;
    }
}
