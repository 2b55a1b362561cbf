/*
 * Polls the home router for line statistics and shows them in a small draggable window. The router
 * address is the gateway of the first network interface that is up and has one, and the page is
 * fetched over HTTP with the stored credentials. Each finished download is parsed on the UI thread
 * into Rows and the uptime text, and then the next download is started from a background thread
 * after three seconds, so only one request is ever in flight. Any download or parse error shows a
 * message box and closes the window. The window also saves its position and adds or removes its
 * own startup entry in the Run registry key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Threading;
using System.Net;
using System.IO;
using System.Text.RegularExpressions;
using System.Collections.ObjectModel;
using System.Net.NetworkInformation;

namespace SkyStats
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Exposed through Rows for binding; it is cleared and refilled on every successful poll.
        /// </summary>
        private ObservableCollection<Row> _Rows = new ObservableCollection<Row>();
        public String Uptime = "";

        private String IP;

        /// <summary>
        /// One client serves every poll, which works because the next request starts only after the
        /// last one completes.
        /// </summary>
        private WebClient client;

        public MainWindow()
        {
            InitializeComponent();

            client = new WebClient();
            client.DownloadStringCompleted += client_DownloadStringCompleted;

            client.Credentials = new NetworkCredential(Properties.Settings.Default.Username, Properties.Settings.Default.Password);
            this.Top = Properties.Settings.Default.Position.Y;
            this.Left = Properties.Settings.Default.Position.X;

            // Opened read-only just to reflect the current state. Setting IsChecked to true raises
            // Logon_Checked, which rewrites the entry with this executable's path.
            Microsoft.Win32.RegistryKey runKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", false);

            this.Logon.IsChecked = runKey.GetValue("SkyStats") != null;
            runKey.Close();

            List<IPAddress> gateways = new List<IPAddress>();

            // An up interface with no gateway makes FirstOrDefault return null, so reading Address
            // throws and the empty catch skips that interface.
            foreach(NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
                if(nic.OperationalStatus == OperationalStatus.Up)
                    try { gateways.Add(nic.GetIPProperties().GatewayAddresses.FirstOrDefault().Address); }
                    catch {}

            // With no gateway found IP stays null, and Window_Loaded reports it and closes.
            this.IP = gateways.FirstOrDefault()?.ToString();
        }

        /// <summary>
        /// Full path of the running executable, used for the startup entry and as the folder for
        /// the saved page.
        /// </summary>
        private String GetExePath()
        {
            return System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if(IP == null) { MessageBox.Show("No router found: no network interface that is up has a gateway.", "Error", MessageBoxButton.OK, MessageBoxImage.Error); this.Close(); return; }

            RunClient(false);
        }

        /// <summary>
        /// The argument is an object because this also serves as a ParameterizedThreadStart: true
        /// from the polling thread, which delays three seconds, and false on first load, which
        /// fetches at once.
        /// </summary>
        private void RunClient(object wait)
        {
            if((bool)wait) Thread.Sleep(new TimeSpan(0, 0, 3));

            // UriBuilder puts an IPv6 gateway in brackets, as a URI's host needs.
            client.DownloadStringAsync( new UriBuilder("http", IP, -1, "/sky_system.html").Uri );
        }

        private void client_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            // A download started from the background thread may complete off the UI thread, so the
            // same event is re-posted to the dispatcher before any control or Rows is touched.
            if( !this.Dispatcher.Thread.Equals(Thread.CurrentThread) ) { this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input, new DownloadStringCompletedEventHandler( client_DownloadStringCompleted ), sender, e ); return; }

            if(e.Error != null) { MessageBox.Show(e.Error.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error); this.Close(); return; }

            String result = e.Result;
            int failed = 0;

            // The page has two layouts. If the script variable is found, failed stays 0 and the
            // script values are parsed. Otherwise the page falls back to plain text read by
            // pattern.
            var rx = new Regex(@"var dslSts = '.*'");
            var match = rx.Match(result);
            if(!match.Success) { failed = 1;
                // In the fallback layout, rx keeps this time pattern, and the else branch takes
                // its first two matches as system and WAN uptime.
                rx = new Regex(@"\d+:\d+:\d+");
                match = rx.Match(result);
                // When neither layout matches, the raw page is written next to the executable,
                // replacing any earlier copy, and the window closes.
                if(!match.Success) { MessageBox.Show("I can't process the results from this page, please give Sam the HTML page in the application folder", "Error Processing Page", MessageBoxButton.OK, MessageBoxImage.Error); if(File.Exists(Path.Combine(Path.GetDirectoryName( GetExePath() ), "sky_system.html"))) File.Delete(Path.Combine(Path.GetDirectoryName( GetExePath() ), "sky_system.html")); var writer = File.CreateText(Path.Combine(Path.GetDirectoryName( GetExePath() ), "sky_system.html")); writer.Write(result); writer.Close(); this.Close(); return; }
            }


            if(failed == 0)
            {
                rx = new Regex(@"var wanSts = '.+'");
                var match_wan = rx.Match(result);

                // The greedy pattern also spans CRLF line breaks and runs to the last closing row
                // tag in the page.
                rx = new Regex(@"Connection Speed(.|\r\n)*</tr>");
                var match_speed = rx.Match(result);
                // Slashes are removed first so that closing tags become opening ones and get
                // stripped too. Example: "Connection Speed</th>\r\n<td>1234kbps</td>" becomes
                // "Connection Speed\n1234kbps".
                var output = match_speed.Value.Replace("/","").Replace("<th>", "").Replace("<td>", "").Replace("<tr>", "").Replace("\r", "").Replace("&nbsp;", "");
                // Cuts after the last "kbps" (4 characters) and splits on newlines, so index 0 is
                // the label and 1 and 2 are down and up.
                var speed = output.Remove(output.LastIndexOf("kbps") + 4).Split('\n');

                var stats = match.Value.Replace("var dslSts = '", "").Replace("'", "").Split('_');
                var wanSts = match_wan.Value.Split('_');

                this._Rows.Clear();
                // Inserts a space before the unit, so "1234kbps" becomes "1234 kbps".
                this._Rows.Add(new Row { Name="Speed", Down=speed[1].Replace("k", " k").Trim(), Up=speed[2].Replace("k", " k").Trim() });
                this._Rows.Add(new Row { Name="Attenuation", Down=stats[3].Replace("&nbsp;", " ") + " dB", Up=stats[4].Replace("&nbsp;", " ") + " dB" });
                this._Rows.Add(new Row { Name="Noise", Down=stats[5].Replace("&nbsp;", " ") + " dB", Up=stats[6].Replace("&nbsp;", " ") + " dB" });

                rx = new Regex(@"<strong>System Up Time:</strong> .*</p>");
                // The fixed offsets and the dropped last character of the seventh WAN field tie
                // this to the exact markup. A missing match leaves an empty string, and Remove
                // then throws.
                this.uptime.Text = rx.Match(result).Value.Remove(0,14).Remove(9, 9).Replace("</p>", "") + "\nWAN Up Time: " + wanSts[6].Remove(wanSts[6].Length -1);

            } else { 

                this.uptime.Text = "Up Time: " + rx.Matches(result)[0].Value + "\nWAN Up Time: " + rx.Matches(result)[1].Value;
            
                this._Rows.Clear();
                // The first two kbps values in page order are down and up. The first four dB
                // values are attenuation down and up, then noise down and up.
                rx = new Regex(@"\d* kbps");
                this._Rows.Add(new Row { Name="Speed", Down=rx.Matches(result)[0].Value, Up=rx.Matches(result)[1].Value });
                rx = new Regex(@"[\d|\.]* dB");
                this._Rows.Add(new Row { Name="Attenuation", Down=rx.Matches(result)[0].Value, Up=rx.Matches(result)[1].Value });
                this._Rows.Add(new Row { Name="Noise", Down=rx.Matches(result)[2].Value, Up=rx.Matches(result)[3].Value });
            }

            // Scheduling the next poll only after this one is handled keeps the client from ever
            // running two downloads at once.
            new Thread(new ParameterizedThreadStart( RunClient )).Start( true );
        }

        private void window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, hence the check.
            if(e.LeftButton == MouseButtonState.Pressed) DragMove();
        }

        public ObservableCollection<Row> Rows
        {
            get { return this._Rows; }
        }

        private void window_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Saved on every mouse up, so a drag is remembered. Left and Top are rounded to whole
            // pixels.
            Properties.Settings.Default.Position = new System.Drawing.Point(Convert.ToInt32(Left), Convert.ToInt32(Top));
            Properties.Settings.Default.Save();
        }

        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Logon_Checked(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.RegistryKey runKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);

            runKey.SetValue("SkyStats", GetExePath());
            runKey.Close();
        }

        private void Logon_Unchecked(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.RegistryKey runKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);

            runKey.DeleteValue("SkyStats");
            runKey.Close();
        }
    }

    public class Row
    {
        private String _Name;
        private String _Down;
        private String _Up;

        public String Name { get { return _Name; } set { _Name = value; } }
        public String Down { get { return _Down; } set { _Down = value; } }
        public String Up { get { return _Up; } set { _Up = value; } }
    }
}
