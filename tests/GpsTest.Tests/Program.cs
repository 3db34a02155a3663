namespace GpsTest.Tests
{
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// The program's windows share one display, so the tests take turns.
[CollectionDefinition("Form1", DisableParallelization = true)]
public class Form1Collection
{
}

/// <summary>
/// Runs the program from its own start, Form1.Main, on a thread of its own, in a folder of its own,
/// with GPS_NMEA naming the file gps.nmea there, and drives its window as the user does.
/// </summary>
public class Program : IDisposable
{
    public readonly string Folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
    public readonly string Nmea;
    public readonly Form1 Form;
    private readonly Thread thread;

    public Program(string nmea, string culture = "")
    {
        Directory.CreateDirectory(Folder);
        Directory.SetCurrentDirectory(Folder);
        Nmea = Path.Combine(Folder, "gps.nmea");
        if (nmea != null)
        {
            File.WriteAllText(Nmea, nmea);
        }
        Environment.SetEnvironmentVariable("GPS_NMEA", Nmea);
        thread = new Thread(() => typeof(Form1).GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null));
        thread.CurrentCulture = new CultureInfo(culture);
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        Until(() => Application.OpenForms.Count > 0 && Application.OpenForms[0].Controls["status"].Text == "");
        Form = (Form1)Application.OpenForms[0];
    }

    // the path of the file that Form1's config field names, as it stands in the folder without MONO_IOMAP
    public string Config
    {
        get { return Path.Combine(Folder, "\\Storage Card\\Program Files\\MySpeedCamFillerUp\\MySpeedCam.txt"); }
    }

    public bool Opened
    {
        get { return ((Microsoft.WindowsMobile.Samples.Location.Gps)typeof(Form1).GetField("gps", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Form)).Opened; }
    }

    public T Do<T>(Func<T> action)
    {
        return (T)Form.Invoke(action);
    }

    // menu: 0 Exit, 1 GPS; item: 0 Start GPS, 1 Stop GPS
    public MenuItem Menu(int menu, int item = -1)
    {
        return item < 0 ? Form.Menu.MenuItems[menu] : Form.Menu.MenuItems[menu].MenuItems[item];
    }

    public void Click(MenuItem item)
    {
        Do(() => { item.PerformClick(); return 0; });
    }

    public void Press(string button, int times = 1)
    {
        for (int i = 0; i < times; i++)
        {
            Do(() => { ((Button)Form.Controls[button]).PerformClick(); return 0; });
        }
    }

    public string Text(string control)
    {
        return Do(() => Form.Controls[control].Text);
    }

    public bool Visible(string control)
    {
        return Do(() => Form.Controls[control].Visible);
    }

    public static void Until(Func<bool> condition)
    {
        DateTime end = DateTime.Now.AddSeconds(20);
        while (!condition())
        {
            Assert.True(DateTime.Now < end, "timed out");
            Thread.Sleep(20);
        }
    }

    public bool Ended(int milliseconds)
    {
        return thread.Join(milliseconds);
    }

    public void Dispose()
    {
        if (thread.IsAlive)
        {
            Do(() => { Form.Close(); return 0; });
            thread.Join();
        }
        Directory.SetCurrentDirectory(Path.GetTempPath());
        Directory.Delete(Folder, true);
    }
}
}
