/*
 * Tests Save_point and its dialog. Each test starts Form1 with a fix, seeds the config file with
 * Old in code page 1251, presses buttons and reads back the lines added after Old. As the tests
 * expect it, a committed line holds a running number, longitude, latitude, type code, speed,
 * direction code and the heading turned by 180 degrees. So 30 gives 210, and 200.5 gives 380.5
 * less 360, that is 20.5.
 */
namespace GpsTest.Tests
{
using System;
using System.IO;
using System.Text;
using Xunit;

[Collection("Form1")]
public class SavePointTests
{
    private static readonly Encoding cp1251 = Encoding.GetEncoding(1251);
    /// <summary>
    /// Old holds Cyrillic and guillemets as 1251 bytes. Saved decodes the file the same way and
    /// requires Old to still open it, so a commit must leave earlier lines unchanged.
    /// </summary>
    private const string Old = "1,37.5,55.6,101,40,1,10\r\nстарая запись «яма»\r\n";

    // the program with GPS started and the fix of GpsTests.Fix (heading 30) received, and a config file
    private static Program WithFix(string fix = GpsTests.Fix, string culture = "")
    {
        Program program = new Program(fix, culture);
        File.WriteAllBytes(program.Config, cp1251.GetBytes(Old));
        program.Click(program.Menu(1, 0));
        // Waiting for "On, Off" means the whole log has been read and the last fix is in place
        // before any button is pressed.
        Program.Until(() => program.Text("status").Contains("On, Off"));
        return program;
    }

    private static string[] Saved(Program program)
    {
        string text = cp1251.GetString(File.ReadAllBytes(program.Config));
        Assert.StartsWith(Old, text);
        // Splitting at \n alone keeps any \r, so the exact and EndsWith checks hold only when
        // added lines end in a bare \n. Blank entries are dropped.
        return text.Substring(Old.Length).Split(new[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
    }

    /// <summary>
    /// The dialog and the main view replace each other: Commit and lType show exactly when button1
    /// and status are hidden.
    /// </summary>
    private static void AssertDialog(Program program, bool open)
    {
        Assert.Equal(open, program.Visible("Commit"));
        Assert.Equal(open, program.Visible("lType"));
        Assert.Equal(!open, program.Visible("button1"));
        Assert.Equal(!open, program.Visible("status"));
    }

    [Fact]
    public void SavePointWithNoFixDoesNothing()
    {
        using (Program program = new Program(GpsTests.Fix))
        {
            // Without Start GPS there is no position at all.
            program.Press("button1");
            AssertDialog(program, false);
        }
        // a position has come, but the receiver has no valid fix yet
        using (Program program = WithFix("$GPRMC,093000.00,V,,,,,,,131226,,,N*4E\n"))
        {
            program.Press("button1");
            AssertDialog(program, false);
        }
    }

    [Fact]
    public void SavePointOpensTheDialogWithItsDefaults()
    {
        using (Program program = WithFix())
        {
            program.Press("button1");
            AssertDialog(program, true);
            Assert.Equal("Лежачий полицеский", program.Text("lType"));
            Assert.Equal("В одном направлении", program.Text("lDir"));
        }
    }

    [Fact]
    public void SavePointWithNoConfigFileStartsIt()
    {
        using (Program program = WithFix())
        {
            File.Delete(program.Config);
            program.Press("button1");
            AssertDialog(program, true);
            program.Press("Commit");
            // The running number is not fixed, so only its digits are matched.
            Assert.Matches("^[0-9]+,37.6,55.7,102,40,1,210\r?\n$", File.ReadAllText(program.Config));
        }
    }

    [Fact]
    public void CommitAppendsThePointAndClosesTheDialog()
    {
        using (Program program = WithFix())
        {
            program.Press("button1");
            program.Press("Commit");
            AssertDialog(program, false);
            program.Press("button1");
            program.Press("Commit");
            string[] lines = Saved(program);
            Assert.Equal(2, lines.Length);
            // The first number is read back, and the second commit must write one more.
            int number = int.Parse(lines[0].Split(',')[0]);
            Assert.Equal(number + ",37.6,55.7,102,40,1,210", lines[0]);
            Assert.Equal(number + 1 + ",37.6,55.7,102,40,1,210", lines[1]);
        }
    }

    [Fact]
    public void CommitWritesPointsUnderACommaCultureAndTurnsAHeadingPast180()
    {
        // Under ru-RU decimals are written with a comma, yet the saved line is expected to use
        // points.
        using (Program program = WithFix(GpsTests.Fix.Replace("010.0,030.0", "010.0,200.5"), "ru-RU"))
        {
            program.Press("button1");
            program.Press("Commit");
            Assert.EndsWith(",37.6,55.7,102,40,1,20.5", Saved(program)[0]);
        }
    }

    [Fact]
    public void CanselClosesTheDialogAndWritesNothing()
    {
        using (Program program = WithFix())
        {
            program.Press("button1");
            program.Press("Cansel");
            AssertDialog(program, false);
            Assert.Empty(Saved(program));
        }
    }

    [Fact]
    public void TypePickersStepAndWrapAtBothEnds()
    {
        using (Program program = WithFix())
        {
            program.Press("button1");
            // From the default, code 102, one step forward gives Плохая дорога and three more
            // reach the last type. One more wraps to the first, and one back wraps to the last.
            // One further step back leaves the type before the last, written as 105.
            program.Press("nType");
            Assert.Equal("Плохая дорога", program.Text("lType"));
            program.Press("nType", 3);
            Assert.Equal("Другая опасность", program.Text("lType"));
            program.Press("nType");
            Assert.Equal("Статическая камера", program.Text("lType"));
            program.Press("pType");
            Assert.Equal("Другая опасность", program.Text("lType"));
            program.Press("pType");
            Assert.Equal("Опасный перекресток", program.Text("lType"));
            program.Press("Commit");
            Assert.EndsWith(",105,40,1,210", Saved(program)[0]);
        }
    }

    [Fact]
    public void SpeedPickersStepAndWrapAtBothEnds()
    {
        using (Program program = WithFix())
        {
            program.Press("button1");
            // Read from 40 each time: four steps back pass the low end and give 110. Eight forward
            // pass the high end and give 10, and one forward gives 50.
            program.Press("pSpeed", 4);
            program.Press("Commit");
            program.Press("button1");
            program.Press("nSpeed", 8);
            program.Press("Commit");
            program.Press("button1");
            program.Press("nSpeed");
            program.Press("Commit");
            string[] lines = Saved(program);
            Assert.EndsWith(",102,110,1,210", lines[0]);
            Assert.EndsWith(",102,10,1,210", lines[1]);
            Assert.EndsWith(",102,50,1,210", lines[2]);
        }
    }

    [Fact]
    public void DirectionPickersStepAndWrapAtBothEnds()
    {
        using (Program program = WithFix())
        {
            program.Press("button1");
            // Starting from the first direction, written as 1, two steps forward and one back
            // leave the second, written as 2.
            program.Press("nH");
            Assert.Equal("Во двух направлениях", program.Text("lDir"));
            program.Press("nH");
            Assert.Equal("Во всех направлениях", program.Text("lDir"));
            program.Press("pH");
            Assert.Equal("Во двух направлениях", program.Text("lDir"));
            program.Press("Commit");
            Assert.EndsWith(",102,40,2,210", Saved(program)[0]);
        }
    }
}
}
