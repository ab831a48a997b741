/*
 * Shows and edits the INI settings in three groups: MITSUBISHI, FANUC and DATABASE. The
 * constructor wires the password boxes, hover colours and the Escape key, then fills the fields
 * from the file, with the FANUC machines as rows of the _tv tree list. Saving turns the rows back
 * into matching comma-separated lists and writes all keys. It then rebuilds the database
 * connection string by reading the new values back through TcpKey. Load errors are ignored; save
 * errors are shown in a message box.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using NorneRix.LIB;
using NorneRix.Entities;
using DevExpress.Xpf.Core;

namespace NorneRix.Settings
{
    /// <summary>
    /// ucSettings.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ucSettings : UserControl
    {
        public ucSettings()
        {
            InitializeComponent();
            // The text box and the password box copy each other, so whichever one the
            // show-password check box displays can be edited and the other stays in step. Saving
            // reads the password box.
            this.tbDB_Password.EditValueChanged += (s, e) =>
            {
                tbDB_Password2.Password = tbDB_Password.Text;
            };
            this.tbDB_Password2.EditValueChanged += (s, e) =>
            {
                tbDB_Password.Text = tbDB_Password2.Password;
            };
            this.cbShowPassword.EditValueChanged += (s, e) =>
            {
                if (cbShowPassword.IsChecked == true)
                {
                    tbDB_Password.Visibility = System.Windows.Visibility.Visible;
                    tbDB_Password2.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    tbDB_Password.Visibility = System.Windows.Visibility.Collapsed;
                    tbDB_Password2.Visibility = System.Windows.Visibility.Visible;
                }
            };

            // btnSave and btnClose are Borders used as buttons, so their hover colour is set by
            // hand: darker on enter, back to the resting colour on leave.
            btnSave.MouseEnter += (s, e) =>
            {
                (s as Border).Background = new SolidColorBrush(Color.FromRgb(45, 200, 75));
            };
            btnSave.MouseLeave += (s, e) =>
            {
                (s as Border).Background = new SolidColorBrush(Color.FromRgb(75, 215, 100));
            };
            btnClose.MouseEnter += (s, e) =>
            {
                (s as Border).Background = new SolidColorBrush(Color.FromRgb(92, 92, 92));
            };
            btnClose.MouseLeave += (s, e) =>
            {
                (s as Border).Background = new SolidColorBrush(Color.FromRgb(130, 130, 130));
            };
            // Escape closes the whole hosting window without saving.
            KeyUp += (s, e) =>
            {
                if (e.Key == System.Windows.Input.Key.Escape)
                {
                    System.Windows.Window.GetWindow(this).Close();
                }
            };
            GetEnv();
        }
        void GetEnv()
        {
            try
            {
                // One 255-character buffer holds every single value. Each read replaces its
                // contents, so each value is copied into its field before the next read.
                StringBuilder sb = new StringBuilder(255);
                Env.GetEnv("MITSUBISHI", "IP", sb);
                tbMB_IP.Text = sb.ToString();
                Env.GetEnv("MITSUBISHI", "Port", sb);
                tbMB_Port.Text = sb.ToString();
                Env.GetEnv("MITSUBISHI", "Cycle", sb);
                tbMB_Cycle.Text = sb.ToString();

                // The FANUC lists use 1024-character buffers, as Env.GetEnv reads at most a
                // buffer's capacity.
                StringBuilder names = new StringBuilder(1024);
                StringBuilder ips = new StringBuilder(1024);
                StringBuilder ports = new StringBuilder(1024);
                StringBuilder cycles = new StringBuilder(1024);
                Env.GetEnv("FANUC", "Name", names);
                Env.GetEnv("FANUC", "IP", ips);
                Env.GetEnv("FANUC", "Port", ports);
                Env.GetEnv("FANUC", "Cycle", cycles);
                // Count goes into the shared buffer, and the loop condition parses it again on
                // every pass. Nothing may read into sb until the loop ends, so the database reads
                // below must stay after it.
                Env.GetEnv("FANUC", "Count", sb);

                // Count drives the loop, so every list must have at least Count entries; a missing
                // Count, a shorter list or a non-numeric port throws, and the catch stops the FANUC
                // rows there while the database fields below are still filled.
                try
                {
                    for (int i = 0; i < Convert.ToInt32(sb.ToString()); i++)
                    {
                        FANUC_LIST list = new FANUC_LIST();
                        list.name = names.ToString().Split(',')[i];
                        list.ip = ips.ToString().Split(',')[i];
                        list.port = Convert.ToInt32(ports.ToString().Split(',')[i]);
                        list.cycle = Convert.ToInt32(cycles.ToString().Split(',')[i]);
                        _tv.Nodes.Add(new DevExpress.Xpf.Grid.TreeListNode() { Content = list });
                    }
                }
                catch
                { }

                Env.GetEnv("DATABASE", "IP", sb);
                tbDB_IP.Text = sb.ToString();
                Env.GetEnv("DATABASE", "Port", sb);
                tbDB_Port.Text = sb.ToString();
                Env.GetEnv("DATABASE", "ID", sb);
                tbDB_ID.Text = sb.ToString();
                Env.GetEnv("DATABASE", "PWD", sb);
                tbDB_Password.Text = sb.ToString();
                Env.GetEnv("DATABASE", "Name", sb);
                tbDB_Name.Text = sb.ToString();
                Env.GetEnv("DATABASE", "HIGH", sb);
                // Only 1 ticks the box; any other value leaves it unchanged.
                if (sb.ToString() == "1")
                {
                    cbIsHigh.IsChecked = true;
                }
            }
            catch
            { }
        }


        private void btnSave_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                string name = string.Empty;
                string ip = string.Empty;
                string port = string.Empty;
                string cycle = string.Empty;
                int count = 0;
                // Joins the rows into matching lists in row order, with commas only between
                // entries. For example, rows (A, 8193, 1) and (B, 8194, 2) give Name A,B, Port
                // 8193,8194, Cycle 1,2 and Count 2. With no rows every list is empty and Count
                // stays 0. A name or IP that contains a comma becomes extra entries on the next
                // load.
                for (int i = 0; i < _tv.Nodes.Count; i++)
                {
                    // A node whose content is not a FANUC_LIST makes f_list null and throws here.
                    // This happens before any SetEnv, so the file stays unchanged.
                    FANUC_LIST f_list = _tv.Nodes[i].Content as FANUC_LIST;
                    name += f_list.name;
                    ip += f_list.ip;
                    port += f_list.port;
                    cycle += f_list.cycle;
                    if (i != _tv.Nodes.Count - 1)
                    {
                        name += ",";
                        ip += ",";
                        port += ",";
                        cycle += ",";
                    }
                    else { count = _tv.Nodes.Count; }
                }
                // Fields are written as typed, without checking that ports or cycles are numbers.
                Env.SetEnv("MITSUBISHI", "IP", tbMB_IP.Text);
                Env.SetEnv("MITSUBISHI", "Port", tbMB_Port.Text);
                Env.SetEnv("MITSUBISHI", "Cycle", tbMB_Cycle.Text);

                Env.SetEnv("FANUC", "Name", name);
                Env.SetEnv("FANUC", "IP", ip);
                Env.SetEnv("FANUC", "Port", port);
                Env.SetEnv("FANUC", "Cycle", cycle);
                Env.SetEnv("FANUC", "Count", count.ToString());

                Env.SetEnv("DATABASE", "IP", tbDB_IP.Text);
                Env.SetEnv("DATABASE", "Port", tbDB_Port.Text);
                Env.SetEnv("DATABASE", "ID", tbDB_ID.Text);
                Env.SetEnv("DATABASE", "PWD", tbDB_Password2.Password);
                Env.SetEnv("DATABASE", "Name", tbDB_Name.Text);
                if (cbIsHigh.IsChecked==true)
                {
                    Env.SetEnv("DATABASE", "HIGH", "1");
                }
                else
                {
                    Env.SetEnv("DATABASE", "HIGH", "0");
                }

                // Must run after all the writes, because it reads the values back from the file. A
                // blank field therefore reaches the connection string as TcpKey's default, with
                // server and port joined by a comma.
                DBMssql.setConString(TcpKey.DB_PWD, TcpKey.DB_ID, TcpKey.DB_Name, TcpKey.DB_IP + "," + TcpKey.DB_Port);

                DevExpress.Xpf.Core.DXMessageBox.Show("환경설정 정보가 저장되었습니다!", "알림", MessageBoxButton.OK, MessageBoxImage.Information);
                Window.GetWindow(this).Close();
            }
            catch (Exception ex)
            {
                // A failure part way through leaves the keys already written in the file and keeps
                // the window open.
                DevExpress.Xpf.Core.DXMessageBox.Show(string.Format("환경설정 정보를 저장하는 과정에서 문제가 발생했습니다.\nException: {0}", ex.Message), "ERROR", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void btnClose_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Window.GetWindow(this).Close();
        }

        private void btnOpenLogFolder_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Asks the shell to open the log folder; any failure is ignored.
                System.Diagnostics.Process.Start(SaveAsFile.filePath);
            }
            catch
            { }
        }

        private void btnAddFanucRow_Click(object sender, RoutedEventArgs e)
        {
            // A new row starts with port 8193, cycle 1 and no name or IP. Saving it unchanged
            // writes empty entries in the name and IP lists.
            _tv.Nodes.Add(new DevExpress.Xpf.Grid.TreeListNode() { Content = new FANUC_LIST() { port = 8193, cycle = 1 } });
        }
    }
}
