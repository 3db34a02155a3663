/*
 * A single Windows Mobile form shows live GPS readings and lets the user save the current point as
 * one line in a comma-separated text file on the storage card. The Gps object raises device-state
 * and location events. The handlers store the latest DeviceState and Position in fields, then go
 * through Invoke to UpdateData, which rebuilds the status label. Save_point (button1) needs a
 * valid latitude and longitude; it snapshots the file text, coordinates and reversed heading, then
 * swaps the status view for a picker over three image lists. Commit builds the line from those
 * snapshots and the picker indexes and rewrites the file, while Cansel discards them; Start GPS
 * must be chosen first, since only its handler calls gps.Open.
 */
namespace GpsTest
{
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Text;
using Microsoft.WindowsMobile.Samples.Location;

/// <summary>
/// Summary description for Form1.
/// </summary>
public class Form1 : System.Windows.Forms.Form
{
    private System.Windows.Forms.MenuItem exitMenuItem;
    private System.Windows.Forms.MainMenu mainMenu1;
    private System.Windows.Forms.Label status;
    private System.Windows.Forms.MenuItem menuItem2;
    private System.Windows.Forms.MenuItem startGpsMenuItem;
    private System.Windows.Forms.MenuItem stopGpsMenuItem;
    /// <summary>
    /// Target file for saved points, as an absolute device path; Commit_Click creates its folder if
    /// it is missing and rewrites the whole file on every save.
    /// </summary>
    private string config = "\\Storage Card\\Program Files\\MySpeedCamFillerUp\\MySpeedCam.txt";

    // set up global variables
    private Gps gps = new Gps();
    /// <summary>
    /// Created in Form1_Load and passed to Invoke by both GPS event handlers, so UpdateData is
    /// reached only through this one delegate.
    /// </summary>
    private EventHandler updateDataHandler;
    /// <summary>
    /// Latest state and fix from the GPS events; each stays null until the first event of its kind,
    /// and UpdateData and button1_Click test for null before use.
    /// </summary>
    private GpsDeviceState device;
    private GpsPosition position;
    /// <summary>
    /// button1_Click sets Dolg, Sh, Napr and configText, and Commit_Click reads them back, so
    /// Commit depends on Save_point having run first in the same dialog.
    /// </summary>
    string arg, arg2, Dolg, Sh, Napr, configText;
    /// <summary>
    /// Picker positions into ilType (0..10), ilSpeed (0..10) and ilDir (0..2); the arrow handlers
    /// wrap them so they always stay valid image indexes.
    /// </summary>
    int iT, iS, iD;
    private System.Windows.Forms.Button button1;
    private System.Windows.Forms.ImageList ilType;
    private System.Windows.Forms.ImageList ilSpeed;
    private System.Windows.Forms.ImageList ilDir;
    private System.Windows.Forms.Button Cansel;
    private System.Windows.Forms.Button Commit;
    private System.Windows.Forms.PictureBox pbDir;
    private System.Windows.Forms.PictureBox pbSpeed;
    private System.Windows.Forms.PictureBox pbType;
    private System.Windows.Forms.Button nH;
    private System.Windows.Forms.Button nSpeed;
    private System.Windows.Forms.Button pH;
    private System.Windows.Forms.Button pSpeed;
    private System.Windows.Forms.Button nType;
    private System.Windows.Forms.Button pType;
    private System.Windows.Forms.Label lType;
    private System.Windows.Forms.Label lDir;

    /// <summary>
    /// Last point number written; being static it persists across Commit calls within a run and
    /// only grows, staying at least as high as any number that already leads a line in the file.
    /// </summary>
    private static int index = 0;
      

    public Form1()
    {
        //
        // Required for Windows Form Designer support
        //
        InitializeComponent();
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
        base.Dispose( disposing );
    }

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
        this.mainMenu1 = new System.Windows.Forms.MainMenu();
        this.exitMenuItem = new System.Windows.Forms.MenuItem();
        this.menuItem2 = new System.Windows.Forms.MenuItem();
        this.startGpsMenuItem = new System.Windows.Forms.MenuItem();
        this.stopGpsMenuItem = new System.Windows.Forms.MenuItem();
        this.status = new System.Windows.Forms.Label();
        this.button1 = new System.Windows.Forms.Button();
        this.ilType = new System.Windows.Forms.ImageList();
        this.ilSpeed = new System.Windows.Forms.ImageList();
        this.ilDir = new System.Windows.Forms.ImageList();
        this.Cansel = new System.Windows.Forms.Button();
        this.Commit = new System.Windows.Forms.Button();
        this.pbDir = new System.Windows.Forms.PictureBox();
        this.pbSpeed = new System.Windows.Forms.PictureBox();
        this.pbType = new System.Windows.Forms.PictureBox();
        this.nH = new System.Windows.Forms.Button();
        this.nSpeed = new System.Windows.Forms.Button();
        this.pH = new System.Windows.Forms.Button();
        this.pSpeed = new System.Windows.Forms.Button();
        this.nType = new System.Windows.Forms.Button();
        this.pType = new System.Windows.Forms.Button();
        this.lType = new System.Windows.Forms.Label();
        this.lDir = new System.Windows.Forms.Label();
        this.SuspendLayout();
        // 
        // mainMenu1
        // 
        this.mainMenu1.MenuItems.Add(this.exitMenuItem);
        this.mainMenu1.MenuItems.Add(this.menuItem2);
        // 
        // exitMenuItem
        // 
        this.exitMenuItem.Text = "Exit";
        this.exitMenuItem.Click += new System.EventHandler(this.exitMenuItem_Click);
        // 
        // menuItem2
        // 
        this.menuItem2.MenuItems.Add(this.startGpsMenuItem);
        this.menuItem2.MenuItems.Add(this.stopGpsMenuItem);
        this.menuItem2.Text = "GPS";
        // 
        // startGpsMenuItem
        // 
        this.startGpsMenuItem.Text = "Start GPS";
        this.startGpsMenuItem.Click += new System.EventHandler(this.startGpsMenuItem_Click);
        // 
        // stopGpsMenuItem
        // 
        this.stopGpsMenuItem.Enabled = false;
        this.stopGpsMenuItem.Text = "Stop GPS";
        this.stopGpsMenuItem.Click += new System.EventHandler(this.stopGpsMenuItem_Click);
        // 
        // status
        // 
        this.status.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular);
        this.status.Location = new System.Drawing.Point(0, 0);
        this.status.Name = "status";
        this.status.Size = new System.Drawing.Size(237, 140);
        this.status.Text = "label1";
        // 
        // button1
        // 
        this.button1.Location = new System.Drawing.Point(72, 177);
        this.button1.Name = "button1";
        this.button1.Size = new System.Drawing.Size(102, 69);
        this.button1.TabIndex = 1;
        this.button1.Text = "Save_point";
        this.button1.Click += new System.EventHandler(this.button1_Click);
        // 
        // ilType
        // 
        this.ilType.ImageSize = new System.Drawing.Size(46, 40);
        this.ilType.Images.Clear();
        this.ilType.Images.Add(((System.Drawing.Image)(resources.GetObject("resource"))));
        this.ilType.Images.Add(((System.Drawing.Image)(resources.GetObject("resource1"))));
        this.ilType.Images.Add(((System.Drawing.Image)(resources.GetObject("resource2"))));
        this.ilType.Images.Add(((System.Drawing.Image)(resources.GetObject("resource3"))));
        this.ilType.Images.Add(((System.Drawing.Image)(resources.GetObject("resource4"))));
        this.ilType.Images.Add(((System.Drawing.Image)(resources.GetObject("resource5"))));
        this.ilType.Images.Add(((System.Drawing.Image)(resources.GetObject("resource6"))));
        this.ilType.Images.Add(((System.Drawing.Image)(resources.GetObject("resource7"))));
        this.ilType.Images.Add(((System.Drawing.Image)(resources.GetObject("resource8"))));
        this.ilType.Images.Add(((System.Drawing.Image)(resources.GetObject("resource9"))));
        this.ilType.Images.Add(((System.Drawing.Image)(resources.GetObject("resource10"))));
        // 
        // ilSpeed
        // 
        this.ilSpeed.ImageSize = new System.Drawing.Size(46, 40);
        this.ilSpeed.Images.Clear();
        this.ilSpeed.Images.Add(((System.Drawing.Image)(resources.GetObject("resource11"))));
        this.ilSpeed.Images.Add(((System.Drawing.Image)(resources.GetObject("resource12"))));
        this.ilSpeed.Images.Add(((System.Drawing.Image)(resources.GetObject("resource13"))));
        this.ilSpeed.Images.Add(((System.Drawing.Image)(resources.GetObject("resource14"))));
        this.ilSpeed.Images.Add(((System.Drawing.Image)(resources.GetObject("resource15"))));
        this.ilSpeed.Images.Add(((System.Drawing.Image)(resources.GetObject("resource16"))));
        this.ilSpeed.Images.Add(((System.Drawing.Image)(resources.GetObject("resource17"))));
        this.ilSpeed.Images.Add(((System.Drawing.Image)(resources.GetObject("resource18"))));
        this.ilSpeed.Images.Add(((System.Drawing.Image)(resources.GetObject("resource19"))));
        this.ilSpeed.Images.Add(((System.Drawing.Image)(resources.GetObject("resource20"))));
        this.ilSpeed.Images.Add(((System.Drawing.Image)(resources.GetObject("resource21"))));
        // 
        // ilDir
        // 
        this.ilDir.ImageSize = new System.Drawing.Size(46, 40);
        this.ilDir.Images.Clear();
        this.ilDir.Images.Add(((System.Drawing.Image)(resources.GetObject("resource22"))));
        this.ilDir.Images.Add(((System.Drawing.Image)(resources.GetObject("resource23"))));
        this.ilDir.Images.Add(((System.Drawing.Image)(resources.GetObject("resource24"))));
        // 
        // Cansel
        // 
        this.Cansel.Location = new System.Drawing.Point(191, 209);
        this.Cansel.Name = "Cansel";
        this.Cansel.Size = new System.Drawing.Size(45, 45);
        this.Cansel.TabIndex = 23;
        this.Cansel.Text = "Cansel";
        this.Cansel.Click += new System.EventHandler(this.Cansel_Click);
        // 
        // Commit
        // 
        this.Commit.Location = new System.Drawing.Point(4, 211);
        this.Commit.Name = "Commit";
        this.Commit.Size = new System.Drawing.Size(100, 43);
        this.Commit.TabIndex = 22;
        this.Commit.Text = "Commit";
        this.Commit.Click += new System.EventHandler(this.Commit_Click);
        // 
        // pbDir
        // 
        this.pbDir.Location = new System.Drawing.Point(97, 148);
        this.pbDir.Name = "pbDir";
        this.pbDir.Size = new System.Drawing.Size(46, 40);
        this.pbDir.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
        // 
        // pbSpeed
        // 
        this.pbSpeed.Location = new System.Drawing.Point(97, 75);
        this.pbSpeed.Name = "pbSpeed";
        this.pbSpeed.Size = new System.Drawing.Size(46, 40);
        this.pbSpeed.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
        // 
        // pbType
        // 
        this.pbType.Location = new System.Drawing.Point(97, 24);
        this.pbType.Name = "pbType";
        this.pbType.Size = new System.Drawing.Size(46, 40);
        this.pbType.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
        // 
        // nH
        // 
        this.nH.Location = new System.Drawing.Point(191, 148);
        this.nH.Name = "nH";
        this.nH.Size = new System.Drawing.Size(45, 45);
        this.nH.TabIndex = 21;
        this.nH.Text = ">>";
        this.nH.Click += new System.EventHandler(this.nH_Click);
        // 
        // nSpeed
        // 
        this.nSpeed.Location = new System.Drawing.Point(191, 75);
        this.nSpeed.Name = "nSpeed";
        this.nSpeed.Size = new System.Drawing.Size(45, 45);
        this.nSpeed.TabIndex = 20;
        this.nSpeed.Text = ">>";
        this.nSpeed.Click += new System.EventHandler(this.nSpeed_Click);
        // 
        // pH
        // 
        this.pH.Location = new System.Drawing.Point(4, 148);
        this.pH.Name = "pH";
        this.pH.Size = new System.Drawing.Size(45, 45);
        this.pH.TabIndex = 19;
        this.pH.Text = "<<";
        this.pH.Click += new System.EventHandler(this.pH_Click);
        // 
        // pSpeed
        // 
        this.pSpeed.Location = new System.Drawing.Point(4, 75);
        this.pSpeed.Name = "pSpeed";
        this.pSpeed.Size = new System.Drawing.Size(45, 45);
        this.pSpeed.TabIndex = 18;
        this.pSpeed.Text = "<<";
        this.pSpeed.Click += new System.EventHandler(this.pSpeed_Click);
        // 
        // nType
        // 
        this.nType.Location = new System.Drawing.Point(191, 24);
        this.nType.Name = "nType";
        this.nType.Size = new System.Drawing.Size(45, 45);
        this.nType.TabIndex = 17;
        this.nType.Text = ">>";
        this.nType.Click += new System.EventHandler(this.nType_Click);
        // 
        // pType
        // 
        this.pType.Location = new System.Drawing.Point(4, 24);
        this.pType.Name = "pType";
        this.pType.Size = new System.Drawing.Size(45, 45);
        this.pType.TabIndex = 16;
        this.pType.Text = "<<";
        this.pType.Click += new System.EventHandler(this.pType_Click);
        // 
        // lType
        // 
        this.lType.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
        this.lType.Location = new System.Drawing.Point(0, 0);
        this.lType.Name = "lType";
        this.lType.Size = new System.Drawing.Size(240, 21);
        this.lType.Text = "label1";
        this.lType.TextAlign = System.Drawing.ContentAlignment.TopCenter;
        // 
        // lDir
        // 
        this.lDir.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
        this.lDir.Location = new System.Drawing.Point(0, 123);
        this.lDir.Name = "lDir";
        this.lDir.Size = new System.Drawing.Size(239, 22);
        this.lDir.Text = "label1";
        this.lDir.TextAlign = System.Drawing.ContentAlignment.TopCenter;
        // 
        // Form1
        // 
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
        this.ClientSize = new System.Drawing.Size(240, 268);
        this.Controls.Add(this.lDir);
        this.Controls.Add(this.lType);
        this.Controls.Add(this.Cansel);
        this.Controls.Add(this.Commit);
        this.Controls.Add(this.pbDir);
        this.Controls.Add(this.pbSpeed);
        this.Controls.Add(this.pbType);
        this.Controls.Add(this.nH);
        this.Controls.Add(this.nSpeed);
        this.Controls.Add(this.pH);
        this.Controls.Add(this.pSpeed);
        this.Controls.Add(this.nType);
        this.Controls.Add(this.pType);
        this.Controls.Add(this.button1);
        this.Controls.Add(this.status);
        this.Menu = this.mainMenu1;
        this.Name = "Form1";
        this.Text = "SpeedCamFillerUp";
        this.Load += new System.EventHandler(this.Form1_Load);
        this.Closed += new System.EventHandler(this.Form1_Closed);
        this.ResumeLayout(false);
    }
    #endregion
    
    //Основная программа
    static void Main()
    {
        // Runs the message loop with this form; the application ends when the form closes.
        System.Windows.Forms.Application.Run(new Form1());
    }

    //Обрабатываем закрытие приложения
    private void exitMenuItem_Click(object sender, System.EventArgs e)
    {
        // The device is closed before the form; Form1_Closed then finds Opened false and skips its
        // own Close.
        if (gps.Opened)
        {
            gps.Close();
        }

        this.Close();
    }

    //Обработка событий при загрузке приложения
    private void Form1_Load(object sender, System.EventArgs e)
    {
        // construct event handler
        updateDataHandler = new EventHandler(UpdateData);

        // blank the status text
        status.Text = "";

        // set size of status label
        status.Width = Screen.PrimaryScreen.WorkingArea.Width;
        // The status label fills the screen's working area and covers the picker controls, which
        // is why the two groups are always shown and hidden as alternatives.
        status.Height = Screen.PrimaryScreen.WorkingArea.Height;

        // attach callback to device state changes
        gps.DeviceStateChanged += new DeviceStateChangedEventHandler(gps_DeviceStateChanged);

        // attach callback to location changes
        gps.LocationChanged += new LocationChangedEventHandler(gps_LocationChanged);


        // The form starts in the status view: picker controls hidden, Save_point and status shown.
        pbType.Visible = false;
        pbSpeed.Visible = false;
        pbDir.Visible = false;
        pH.Visible = false;
        pSpeed.Visible = false;
        pType.Visible = false;
        nH.Visible = false;
        nSpeed.Visible = false;
        nType.Visible = false;
        Commit.Visible = false;
        Cansel.Visible = false;
        lDir.Visible = false;
        lType.Visible = false;
        button1.Visible = true;
        status.Visible = true;


    }

    // Обработка Позиции
    protected void gps_LocationChanged(object sender, LocationChangedEventArgs args)
    {
        // a location change has occurred; update the position variable
        // invoke the update data handler so we can change the status

        position = args.Position;
        // Invoke runs UpdateData on the form's UI thread and waits for it, so the label is only
        // touched on that thread, whichever thread raised the event.
        this.Invoke(updateDataHandler);
    }

    // Обработка статуса концевого устройства
    private void gps_DeviceStateChanged(object sender, DeviceStateChangedEventArgs args)
    {
        // a device state change has occurred; update the device variable
        // invloke the update data handler so we can change the status display
        device = args.DeviceState;
        this.Invoke(updateDataHandler);
    }

    // Отображаем информацию о состоянии - получаем данные от приемника GPS
    private void UpdateData(object sender, EventArgs args)
    {
        // While the device is closed, the label keeps its last text rather than being cleared.
        if (gps.Opened)
        {
            // set our status string
            string str = "";

            if (device != null)
            {
                str = device.FriendlyName + " " + device.ServiceState + ", " + device.DeviceState + "\n";
            }
            if (position != null)
            {
                if (position.LatitudeValid)
                {
                    str += "Широта: " + position.Latitude + "\n";
                }

                if (position.LongitudeValid)
                {
                    str += "Долгота: " + position.Longitude + "\n";
                }

                if (position.SpeedValid)
                {
                    // Speed is shown multiplied by 1.852, so a reading of 10 shows as 18.52.
                    str += "Скорость: " + position.Speed*1.852 + "\n";
                }

                if (position.HeadingValid)
                {
                    str += "Направление: " + position.Heading + "\n";
                }

                // The satellite line needs all three validity flags and reads as used/visible
                // (count), for example 5/9 (9).
                if ((position.SatellitesInSolutionValid == true) &&
                    (position.SatellitesInViewValid == true) &&
                    (position.SatelliteCountValid == true))
                {
                    //вывод кол-ва спутников
                    str += "Спутники: " + position.GetSatellitesInSolution().Length +
                          "/" + position.GetSatellitesInView().Length + " (" +
                          position.SatelliteCount + ")\n";
                }

                if (position.TimeValid)
                {
                    str += "Время: " + position.Time.ToString() + "\n";
                }
            }


            // display the status
            status.Text = str;
        }
    }

    private void Form1_Closed(object sender, System.EventArgs e)
    {
        if (gps.Opened)
        {
            gps.Close();
        }
    }

    private void stopGpsMenuItem_Click(object sender, System.EventArgs e)
    {
        if (gps.Opened)
        {
            gps.Close();
        }

        // The menu items toggle so that only the action fitting the current state is enabled;
        // InitializeComponent starts Stop as disabled to match a closed device.
        startGpsMenuItem.Enabled = true;
        stopGpsMenuItem.Enabled = false;
    }

    private void startGpsMenuItem_Click(object sender, System.EventArgs e)
    {
        // The Opened check keeps Open from being called on a device that is already open.
        if (!gps.Opened)
        {
            gps.Open();
        }

        startGpsMenuItem.Enabled = false;
        stopGpsMenuItem.Enabled = true;
    }
    /// <summary>
    /// Opens the picker for the current fix and captures everything Commit writes except the picker
    /// choices, so the saved coordinates are those at this click, not at Commit.
    /// </summary>
    private void button1_Click(object sender, System.EventArgs e)
    {
        // Обработка клика
        if (position == null || !position.LatitudeValid || !position.LongitudeValid)
        {
            // With no valid fix received yet, the click does nothing and the dialog stays closed.
            return;
        }
        
        // считываем цифровые обозначения координат в GPS-точке
        configText = "";
        if (File.Exists(config))
        {
            // The file is read with the same code page that Commit_Click writes with, so existing
            // text goes back out as it was decoded.
            StreamReader sr = new StreamReader(config, Encoding.GetEncoding(1251));
            // The whole file is read here, at Save_point time, and the same text is written back in
            // Commit. Anything added to the file between the two clicks is lost. A file that doesn't
            // exist yet reads as empty, and Commit creates it with its folder.
            configText = sr.ReadToEnd();
            sr.Close();
        }
        // Longitude comes first in the saved line, then latitude.
        Dolg = position.Longitude.ToString();
        Sh = position.Latitude.ToString();
        // ToString follows the current culture, which may use a comma as the decimal separator;
        // replacing it keeps the comma free to act as the field separator in the file.
        Dolg = Dolg.Replace(",", ".");
        Sh = Sh.Replace(",", ".");

        float heading = position.Heading;
        //перевод курса на 180 градусов
        if (heading < 180)
        {
            // Turns the heading half a turn: 90 becomes 270, 200 becomes 20, and exactly 180
            // becomes 0.
            heading = heading + 180;
        }
        else
        {
            heading = heading - 180;
        }

        // меняем запятую на точку
        Napr = heading.ToString();
        Napr = Napr.Replace(",", ".");

        // делаем видимыми диалоговые графические средства
        pbType.Visible = true;
        pbSpeed.Visible = true;
        pbDir.Visible = true;

        pH.Visible = true;
        pSpeed.Visible = true;
        pType.Visible = true;
        nH.Visible = true;
        nSpeed.Visible = true;
        nType.Visible = true;
        Commit.Visible = true;
        Cansel.Visible = true;
        lDir.Visible = true;
        lType.Visible = true;

        // делаем невидимыми кнопку "Сохранить точку" и цифровые параметры GPS-точки
        button1.Visible = false;
        status.Visible = false;

        // присваиваем параметрам картинки стартовые значения
        iT = 6;
        iS = 3;
        iD = 1;
        
        pbType.Image = ilType.Images[iT];
        pbSpeed.Image = ilSpeed.Images[iS];
        pbDir.Image = ilDir.Images[iD];
        
        lType.Text = "Лежачий полицеский";
        lDir.Text = "В одном направлении";
    }

    private void pType_Click(object sender, System.EventArgs e)
    {
        //рисунок типа концевого устройства

        if (iT == 0)
        {
            // Stepping back from 0 wraps round to the last of the 11 type images.
            iT = 10;
        }
        else
        {
            iT--;
        }
        // The label is chosen by the same index as the image, so the picture and text stay paired.
        pbType.Image = ilType.Images[iT];
        if (iT == 0)
        {
            lType.Text = "Статическая камера";
        }
        if (iT == 1)
        {
            lType.Text = "Камера, встроенная в светофор";
        }
        if (iT == 2)
        {
            lType.Text = "Камера проезда на красный свет";
        }
        if (iT == 3)
        {
            lType.Text = "Камера скорости";
        }
        if (iT == 4)
        {
            lType.Text = "Мобильная камера (засада)";
        }
        if (iT == 5)
        {
            lType.Text = "Ограничение скорости";
        }
        if (iT == 6)
        {
            lType.Text = "Лежачий полицеский";
        }
        if (iT == 7)
        {
            lType.Text = "Плохая дорога";
        }
        if (iT == 8)
        {
            lType.Text = "Опасное изменение направления дороги";
        }
        if (iT == 9)
        {
            lType.Text = "Опасный перекресток";
        }
        if (iT == 10)
        {
            lType.Text = "Другая опасность";
        }
    }

    private void nType_Click(object sender, System.EventArgs e)
    {
        // рисунок типа концевого устройства
        if (iT == 10)
        {
            // Stepping forward from 10 wraps round to 0; otherwise this mirrors pType_Click.
            iT = 0;
        }
        else
        {
            iT++;
        }
        pbType.Image = ilType.Images[iT];
        if (iT == 0)
        {
            lType.Text = "Статическая камера";
        }
        if (iT == 1)
        {
            lType.Text = "Камера, встроенная в светофор";
        }
        if (iT == 2)
        {
            lType.Text = "Камера проезда на красный свет";
        }
        if (iT == 3)
        {
            lType.Text = "Камера скорости";
        }
        if (iT == 4)
        {
            lType.Text = "Мобильная камера (засада)";
        }
        if (iT == 5)
        {
            lType.Text = "Ограничение скорости";
        }
        if (iT == 6)
        {
            lType.Text = "Лежачий полицеский";
        }
        if (iT == 7)
        {
            lType.Text = "Плохая дорога";
        }
        if (iT == 8)
        {
            lType.Text = "Опасное изменение направления дороги";
        }
        if (iT == 9)
        {
            lType.Text = "Опасный перекресток";
        }
        if (iT == 10)
        {
            lType.Text = "Другая опасность";
        }
    }

    private void pSpeed_Click(object sender, System.EventArgs e)
    {
        //рисунок границы действия концевого устройства
        if (iS == 0)
        {
            // Same wrap over the 11 speed images; this row has no label to update.
            iS = 10;
        }
        else
        {
            iS--;
        }
        pbSpeed.Image = ilSpeed.Images[iS];
    }

    private void nSpeed_Click(object sender, System.EventArgs e)
    {
        //рисунок границы действия концевого устройства
        if (iS == 10)
        {
            iS = 0;
        }
        else
        {
            iS++;
        }
        pbSpeed.Image = ilSpeed.Images[iS];
    }

    private void pH_Click(object sender, System.EventArgs e)
    {
        //рисунок радиуса действия концевого устройства
        if (iD == 0)
        {
            // Direction has three images, so the index wraps between 0 and 2.
            iD = 2;
        }
        else
        {
            iD--;
        }
        pbDir.Image = ilDir.Images[iD];
        if (iD == 0)
        {
            lDir.Text = "Во всех направлениях";
        }
        if (iD == 1)
        {
            lDir.Text = "В одном направлении";
        }
        if (iD == 2)
        {
            lDir.Text = "Во двух направлениях";
        }
    }

    private void nH_Click(object sender, System.EventArgs e)
    {
        //рисунок радиуса действия концевого устройства
        if (iD == 2)
        {
            iD = 0;
        }
        else
        {
            iD++;
        }
        pbDir.Image = ilDir.Images[iD];
        if (iD == 0)
        {
            lDir.Text = "Во всех направлениях";
        }
        if (iD == 1)
        {
            lDir.Text = "В одном направлении";
        }
        if (iD == 2)
        {
            lDir.Text = "Во двух направлениях";
        }
    }

    /// <summary>
    /// Builds one line from the Save_point snapshot and the three picker indexes, writes it after
    /// the file text read at Save_point, and returns to the status view.
    /// </summary>
    private void Commit_Click(object sender, System.EventArgs e)
    {
        //Обработка Фиксации Нажатия

        // обработаем типы концевых устройств               
        arg2 = "";
        // The type index maps to a code: 0..4 give 1..5 and 5..10 give 101..106, so the default 6
        // gives 102.
        if (iT == 0)
        {
            arg2 += "1,";
        }
        if (iT == 1)
        {
            arg2 += "2,";
        }
        if (iT == 2)
        {
            arg2 += "3,";
        }
        if (iT == 3)
        {
            arg2 += "4,";
        }
        if (iT == 4)
        {
            arg2 += "5,";
        }

        if (iT == 5)
        {
            arg2 += "101,";
        }
        if (iT == 6)
        {
            arg2 += "102,";
        }
        if (iT == 7)
        {
            arg2 += "103,";
        }
        if (iT == 8)
        {
            arg2 += "104,";
        }
        if (iT == 9)
        {
            arg2 += "105,";
        }
        if (iT == 10)
        {
            arg2 += "106,";
        }

        // обработка границ действия концевых устройств             
        if (iS == 0)
        {
            // Speed index n gives (n+1)*10, so the default 3 gives 40 and 10 gives 110.
            arg2 += "10,";
        }
        if (iS == 1)
        {
            arg2 += "20,";
        }
        if (iS == 2)
        {
            arg2 += "30,";
        }

        if (iS == 3)
        {
            arg2 += "40,";
        }
        if (iS == 4)
        {
            arg2 += "50,";
        }
        if (iS == 5)
        {
            arg2 += "60,";
        }
        if (iS == 6)
        {
            arg2 += "70,";
        }
        if (iS == 7)
        {
            arg2 += "80,";
        }

        if (iS == 8)
        {
            arg2 += "90,";
        }
        if (iS == 9)
        {
            arg2 += "100,";
        }
        if (iS == 10)
        {
            arg2 += "110,";
        }

        //обработка направлений концевых устройств
        if (iD == 0)
        {
            // The direction index is written as itself: 0, 1 or 2.
            arg2 += "0,";
        }
        if (iD == 1)
        {
            arg2 += "1,";
        }
        if (iD == 2)
        {
            arg2 += "2,";
        }


        // The counter goes on from the highest number that starts a line already in the file, so
        // a new run doesn't repeat the numbers of earlier ones.
        foreach (string line in configText.Split('\n'))
        {
            int number;
            // Lines whose first field is not an integer, including a trailing empty line, are
            // skipped.
            if (int.TryParse(line.Split(',')[0], out number) && number > index)
            {
                index = number;
            }
        }
        // With lines starting 3 and 5, index becomes 5 and this point gets 6; an empty or missing
        // file gives 1 on the first Commit of a run.
        index++;


        // The full line is number, longitude, latitude, type code, speed code, direction code and
        // heading, for example 6,37.5,55.7,102,40,1,270.
        arg = index + "," + Dolg + "," + Sh + ",";

        //Записываем данные в конфиг-файл

        new FileInfo(config).Directory.Create();
        // false means overwrite: the old text is written back first and then the new line, so the
        // result is the file as read at Save_point plus one line.
        StreamWriter sw = new StreamWriter(config, false, Encoding.GetEncoding(1251));
        sw.Write(configText);
        sw.WriteLine(arg + arg2 + Napr);

        sw.Close();

        // делаем невидимыми диалоговые графические средства
        pbType.Visible = false;
        pbSpeed.Visible = false;
        pbDir.Visible = false;
        pH.Visible = false;
        pSpeed.Visible = false;
        pType.Visible = false;
        nH.Visible = false;
        nSpeed.Visible = false;
        nType.Visible = false;
        Commit.Visible = false;
        Cansel.Visible = false;
        lDir.Visible = false;
        lType.Visible = false;


        // отображаем кнопку "Сохранить точку" и параметры GPS-точки
        button1.Visible = true;
        status.Visible = true;

    }

    /// <summary>
    /// Leaves the file and index untouched; the snapshot fields are overwritten at the next
    /// Save_point.
    /// </summary>
    private void Cansel_Click(object sender, System.EventArgs e)
    {
        // делаем невидимыми диалоговые графические средства
        pbType.Visible = false;
        pbSpeed.Visible = false;
        pbDir.Visible = false;
        pH.Visible = false;
        pSpeed.Visible = false;
        pType.Visible = false;
        nH.Visible = false;
        nSpeed.Visible = false;
        nType.Visible = false;
        Commit.Visible = false;
        Cansel.Visible = false;
        lDir.Visible = false;
        lType.Visible = false;


        // отображаем кнопку "Сохранить точку" и параметры GPS-точки
        button1.Visible = true;
        status.Visible = true;

    }
}
}
