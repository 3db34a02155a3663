// Stand-in for the Windows Mobile GPS library (Microsoft.WindowsMobile.Samples.Location) that
// Form1 uses. It is no driver: it reads the NMEA 0183 sentences a receiver sends from the path
// that the environment variable GPS_NMEA names (a serial device, a named pipe or a recorded log).
namespace Microsoft.WindowsMobile.Samples.Location
{
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;

public delegate void LocationChangedEventHandler(object sender, LocationChangedEventArgs args);
public delegate void DeviceStateChangedEventHandler(object sender, DeviceStateChangedEventArgs args);

public class LocationChangedEventArgs : EventArgs
{
    public LocationChangedEventArgs(GpsPosition position)
    {
        Position = position;
    }

    public GpsPosition Position { get; private set; }
}

public class DeviceStateChangedEventArgs : EventArgs
{
    public DeviceStateChangedEventArgs(GpsDeviceState deviceState)
    {
        DeviceState = deviceState;
    }

    public GpsDeviceState DeviceState { get; private set; }
}

/// <summary>
/// The library's GpsServiceState also has StartingUp, ShuttingDown, Unloading, Uninitialized and
/// Unknown, which the GPS Intermediate Driver can report. This stub has only Off and On.
/// </summary>
public enum GpsServiceState
{
    Off,
    On
}

public class GpsDeviceState
{
    public string FriendlyName;
    public GpsServiceState ServiceState;
    public GpsServiceState DeviceState;
}

public class GpsPosition
{
    public bool LatitudeValid, LongitudeValid, SpeedValid, HeadingValid, TimeValid;
    public bool SatelliteCountValid, SatellitesInSolutionValid, SatellitesInViewValid;
    public double Latitude, Longitude;
    // knots
    public double Speed;
    public float Heading;
    public int SatelliteCount;
    public DateTime Time;
    internal int[] inSolution = new int[0], inView = new int[0];

    public int[] GetSatellitesInSolution()
    {
        return inSolution;
    }

    public int[] GetSatellitesInView()
    {
        return inView;
    }

    internal GpsPosition Copy()
    {
        return (GpsPosition)MemberwiseClone();
    }
}

public class Gps
{
    private volatile StreamReader source;
    private string name;

    public event LocationChangedEventHandler LocationChanged;
    public event DeviceStateChangedEventHandler DeviceStateChanged;

    public bool Opened
    {
        get { return source != null; }
    }

    public void Open()
    {
        name = Environment.GetEnvironmentVariable("GPS_NMEA");
        try
        {
            source = new StreamReader(new FileStream(name, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
        }
        catch (Exception)
        {
            // no receiver there: Opened stays false
            return;
        }
        Thread reader = new Thread(Read);
        reader.IsBackground = true;
        reader.Start(source);
    }

    public void Close()
    {
        // The reader may be inside the form's Invoke, so it is not waited for: it sees that its
        // source is gone and stops, raising nothing more.
        source = null;
    }

    private void Read(object state)
    {
        StreamReader mine = (StreamReader)state;
        GpsPosition position = new GpsPosition();
        List<int> inView = new List<int>();
        try
        {
            RaiseState(mine, GpsServiceState.On);
            string line;
            while (source == mine && (line = mine.ReadLine()) != null)
            {
                string[] f = line.Trim().Split('*')[0].Split(',');
                GpsPosition next = position.Copy();
                if (f[0] == "$GPRMC" && f.Length > 9)
                {
                    bool fix = f[2] == "A";
                    next.LatitudeValid = fix && Coordinate(f[3], f[4], "S", out next.Latitude);
                    next.LongitudeValid = fix && Coordinate(f[5], f[6], "W", out next.Longitude);
                    next.SpeedValid = fix && double.TryParse(f[7], NumberStyles.Float, CultureInfo.InvariantCulture, out next.Speed);
                    next.HeadingValid = fix && float.TryParse(f[8], NumberStyles.Float, CultureInfo.InvariantCulture, out next.Heading);
                    next.TimeValid = DateTime.TryParseExact(f[9] + f[1].Split('.')[0], "ddMMyyHHmmss", CultureInfo.InvariantCulture,
                        DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out next.Time);
                }
                else if (f[0] == "$GPGGA" && f.Length > 7)
                {
                    next.SatelliteCountValid = int.TryParse(f[7], out next.SatelliteCount);
                }
                else if (f[0] == "$GPGSA" && f.Length > 14)
                {
                    next.inSolution = Numbers(f, 3, 14, 1);
                    next.SatellitesInSolutionValid = true;
                }
                else if (f[0] == "$GPGSV" && f.Length > 3)
                {
                    // a view is spread over several sentences: field 1 counts them, field 2 numbers this one
                    if (f[2] == "1")
                    {
                        inView.Clear();
                    }
                    inView.AddRange(Numbers(f, 4, f.Length - 1, 4));
                    if (f[1] != f[2])
                    {
                        continue;
                    }
                    next.inView = inView.ToArray();
                    next.SatellitesInViewValid = true;
                }
                else
                {
                    continue;
                }
                position = next;
                LocationChangedEventHandler handler = LocationChanged;
                if (source == mine && handler != null)
                {
                    handler(this, new LocationChangedEventArgs(next));
                }
            }
            RaiseState(mine, GpsServiceState.Off);
        }
        catch (Exception)
        {
            // the source failed, or the form that handles the events is gone: the reader ends
        }
        mine.Close();
    }

    private void RaiseState(StreamReader mine, GpsServiceState deviceState)
    {
        GpsDeviceState state = new GpsDeviceState();
        state.FriendlyName = name;
        // This stub always sets ServiceState to On and uses the GPS_NMEA path as FriendlyName. The
        // library fills both from the GPS Intermediate Driver's device record.
        state.ServiceState = GpsServiceState.On;
        state.DeviceState = deviceState;
        DeviceStateChangedEventHandler handler = DeviceStateChanged;
        if (source == mine && handler != null)
        {
            handler(this, new DeviceStateChangedEventArgs(state));
        }
    }

    // ddmm.mmmm (dddmm.mmmm for longitude) with its hemisphere; the one named by negative is negative
    private static bool Coordinate(string value, string hemisphere, string negative, out double degrees)
    {
        if (!double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out degrees))
        {
            return false;
        }
        double whole = Math.Floor(degrees / 100);
        degrees = whole + (degrees - whole * 100) / 60;
        if (hemisphere == negative)
        {
            degrees = -degrees;
        }
        return true;
    }

    // the satellite numbers in fields first to last, every step-th one, leaving out blank fields
    private static int[] Numbers(string[] f, int first, int last, int step)
    {
        List<int> numbers = new List<int>();
        for (int i = first; i <= last; i += step)
        {
            int number;
            if (int.TryParse(f[i], out number))
            {
                numbers.Add(number);
            }
        }
        return numbers.ToArray();
    }
}
}
