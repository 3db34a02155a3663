/*
 * Runs Form1 end to end through Program, which points GPS_NMEA at gps.nmea in a fresh folder. Each
 * test puts a log there, or nothing, or a fifo, clicks Start GPS and waits on the status text. It
 * then checks the menus, the status, which controls are visible and whether the receiver is open.
 * The status shows the source path, then each device state the stub raised, then the last fix, so
 * a log read to its end shows "On, Off" first.
 */
namespace GpsTest.Tests
{
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using Xunit;

[Collection("Form1")]
public class GpsTests
{
    /// <summary>
    /// Traced through the stub, 5542.000 N is 55 + 42/60 = 55.7 and 03736.000 E is 37 + 36/60 =
    /// 37.6. The 10.0 knots show as 18.52, that is 10 × 1.852. In 3/5 (7), the 3 counts the GSA
    /// list 02, 05, 12 and the 5 counts 02, 05, 12, 15, 18 from both GSV sentences, raised only at
    /// the second (2 of 2). The 7 is the GGA count.
    /// </summary>
    public const string Fix =
        "$GPRMC,093000.00,A,5542.000,N,03736.000,E,010.0,030.0,131226,,,A*54\n" +
        "$GPGGA,093000.00,5542.000,N,03736.000,E,1,07,1.1,156.0,M,14.0,M,,*61\n" +
        "$GPGSA,A,3,02,05,12,,,,,,,,,,2.0,1.1,1.7*32\n" +
        "$GPGSV,2,1,05,02,45,120,40,05,30,060,38,12,70,300,44,15,20,210,35*74\n" +
        "$GPGSV,2,2,05,18,55,170,42*45\n";

    /// <summary>
    /// These are the controls of the save-point dialog, which stay hidden until Save_point opens
    /// it.
    /// </summary>
    private static readonly string[] dialog =
        { "pbType", "pbSpeed", "pbDir", "pH", "pSpeed", "pType", "nH", "nSpeed", "nType", "Commit", "Cansel", "lDir", "lType" };

    [Fact]
    public void StartOpensTheMainWindow()
    {
        using (Program program = new Program(Fix))
        {
            Assert.Equal("Exit", program.Menu(0).Text);
            Assert.Equal("GPS", program.Menu(1).Text);
            Assert.True(program.Menu(1, 0).Enabled);
            Assert.False(program.Menu(1, 1).Enabled);
            Assert.True(program.Visible("button1"));
            Assert.Equal("Save_point", program.Text("button1"));
            Assert.True(program.Visible("status"));
            Assert.Equal("", program.Text("status"));
            foreach (string control in dialog)
            {
                Assert.False(program.Visible(control), control);
            }
            Assert.False(program.Opened);
        }
    }

    [Fact]
    public void StartGpsShowsEachFix()
    {
        using (Program program = new Program(Fix))
        {
            program.Click(program.Menu(1, 0));
            Assert.True(program.Opened);
            Assert.False(program.Menu(1, 0).Enabled);
            Assert.True(program.Menu(1, 1).Enabled);
            // the log ends: the device turns off
            Program.Until(() => program.Text("status").Contains("On, Off"));
            Assert.Equal(program.Nmea + " On, Off\n" +
                "Широта: 55.7\nДолгота: 37.6\nСкорость: 18.52\nНаправление: 30\nСпутники: 3/5 (7)\n" +
                "Время: " + new DateTime(2026, 12, 13, 9, 30, 0).ToString(CultureInfo.InvariantCulture) + "\n", program.Text("status"));
        }
    }

    [Fact]
    public void StopGpsClosesTheReceiverAndKeepsTheText()
    {
        using (Program program = new Program(null))
        {
            Process.Start("mkfifo", program.Nmea).WaitForExit();
            // Here gps.nmea is a fifo, so the reader waits on it instead of reaching the end.
            // Opening it read-write first lets the stub's read-only open find a writer rather than
            // block.
            using (StreamWriter receiver = new StreamWriter(new FileStream(program.Nmea, FileMode.Open, FileAccess.ReadWrite)))
            {
                program.Click(program.Menu(1, 0));
                receiver.Write(Fix);
                receiver.Flush();
                Program.Until(() => program.Text("status").Contains("Спутники: 3/5"));
                string shown = program.Text("status");

                program.Click(program.Menu(1, 1));
                Assert.False(program.Opened);
                Assert.True(program.Menu(1, 0).Enabled);
                Assert.False(program.Menu(1, 1).Enabled);
                // The reader, still in ReadLine, takes this fix (45 + 42/60 = 45.7) but raises
                // nothing, because its source is no longer the current one.
                receiver.Write(Fix.Replace("A,5542", "A,4542"));
                receiver.Flush();
                Thread.Sleep(500);
                Assert.Equal(shown, program.Text("status"));
                // the point saved is still the last one shown
                File.WriteAllText(program.Config, "");
                program.Press("button1");
                program.Press("Commit");
                Assert.Contains(",37.6,55.7,", File.ReadAllText(program.Config));
            }
        }
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void ExitAndClosingTheWindowEndTheProgram(bool exit)
    {
        using (Program program = new Program(Fix))
        {
            program.Click(program.Menu(1, 0));
            Program.Until(() => program.Text("status") != "");
            if (exit)
            {
                program.Click(program.Menu(0));
            }
            else
            {
                // Closing the window directly, not through Exit, is expected to end Main's thread
                // and leave the receiver closed as well.
                program.Do(() => { program.Form.Close(); return 0; });
            }
            Assert.True(program.Ended(5000));
            Assert.False(program.Opened);
        }
    }

    [Fact]
    public void AFixThatIsNotValidShowsNoPosition()
    {
        // Status V means no fix, so latitude and longitude stay invalid. The date and time fields
        // still parse on their own.
        using (Program program = new Program("$GPRMC,093000.00,V,5542.000,N,03736.000,E,,,131226,,,N*4E\n"))
        {
            program.Click(program.Menu(1, 0));
            Program.Until(() => program.Text("status").Contains("On, Off"));
            Assert.Contains("Время: ", program.Text("status"));
            Assert.DoesNotContain("Широта", program.Text("status"));
            Assert.DoesNotContain("Долгота", program.Text("status"));
        }
    }

    [Fact]
    public void StartGpsWithNoSourceLeavesTheReceiverClosed()
    {
        using (Program program = new Program(null))
        {
            program.Click(program.Menu(1, 0));
            Assert.False(program.Opened);
            Assert.Equal("", program.Text("status"));
        }
    }
}
}
