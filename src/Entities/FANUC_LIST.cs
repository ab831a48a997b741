/*
 * Describes FANUC machine rows and reads typed settings out of the INI file behind Env.GetEnv.
 * FANUC_LIST is the plain row the settings screen edits. TcpKey turns each key into a typed value.
 * It reads the file again on every property access, so a value the settings screen saves is seen
 * on the next read. When a key is empty, or a number cannot be parsed, the getters return a fixed
 * default or null instead of throwing.
 */
using System;
using System.Text;

namespace NorneRix.Entities
{
    /// <summary>
    /// One FANUC machine as a row of the settings tree list. The settings screen joins all rows
    /// into comma-separated INI lists in row order, so the i-th entry of each list belongs to the
    /// same machine.
    /// </summary>
    public class FANUC_LIST
    {
        string _name;
        public string name
        { get { return _name; }
            set { _name = value; }
        }
        string _ip;
        public string ip
        {
            get { return _ip; }
            set { _ip = value; }
        }
        int _port;
        public int port
        {
            get { return _port; }
            set { _port = value; }
        }

        int _cycle;
        public int cycle
        {
            get { return _cycle; }
            set { _cycle = value; }
        }

    }
    /// <summary>
    /// Static view of the INI settings with no caching. Each property access makes one
    /// GetPrivateProfileString call and returns the file's current value.
    /// </summary>
    class TcpKey
    {
        /// <summary>
        /// All getters below share this buffer, one for each thread, since the FANUC threads and
        /// the UI read at the same time; a read overwrites that thread's previous contents. It
        /// holds as much as the settings screen reads.
        /// </summary>
        [ThreadStatic] static StringBuilder _sbOfThread;
        public static StringBuilder _sb => _sbOfThread ?? (_sbOfThread = new StringBuilder(1024));
        public static int MB_Cycle
        {
            get
            {
                try
                {
                    // A missing key or a value that is not a whole number gives 1. A stored 0 or
                    // negative number is returned unchanged.
                    LIB.Env.GetEnv("MITSUBISHI", "Cycle", _sb);
                    if (_sb.ToString() == "")
                    { return 1; }
                    return Convert.ToInt32(_sb.ToString());
                }
                catch
                { return 1; }
            }
        }
        public static string[] FANUC_IP
        {
            get
            {
                try
                {
                    // Splits the stored list on commas without trimming, so a space after a comma
                    // stays in the next entry. An empty key gives null rather than an empty array,
                    // so callers must check for null.
                    LIB.Env.GetEnv("FANUC", "IP", _sb);
                    if (_sb.ToString() == "")
                    { return null; }
                    return _sb.ToString().Split(',');
                }
                catch
                { return null; }
            }
        }
        public static string[] FANUC_Port
        {
            get
            {
                try
                {
                    // Parsed like FANUC_IP. The entries stay strings, so turning them into numbers
                    // and matching them to the other lists by index is up to the caller.
                    LIB.Env.GetEnv("FANUC", "Port", _sb);
                    if (_sb.ToString() == "")
                    { return null; }
                    return _sb.ToString().Split(',');
                }
                catch
                { return null; }
            }
        }
        public static string[] FANUC_Cycle
        {
            get
            {
                try
                {
                    LIB.Env.GetEnv("FANUC", "Cycle", _sb);
                    if (_sb.ToString() == "")
                    { return null; }
                    return _sb.ToString().Split(',');
                }
                catch
                { return null; }
            }
        }
        public static int FANUC_Count
        {
            get
            {
                try
                {
                    // An empty key counts as one machine, while a value that is not a whole number
                    // gives 0.
                    LIB.Env.GetEnv("FANUC", "Count", _sb);
                    if (_sb.ToString() == "")
                    { return 1; }
                    return Convert.ToInt32(_sb.ToString());
                }
                catch
                { return 0; }
            }
        }

        public static string DB_IP
        {
            get
            {
                try
                {
                    // The database getters fall back to fixed defaults when a key is empty. The
                    // settings screen builds its connection string from these getters after
                    // saving, so a field left blank there becomes the default here.
                    LIB.Env.GetEnv("DATABASE", "IP", _sb);
                    if (_sb.ToString() == "")
                    { return "203.0.113.10"; }
                    return _sb.ToString();
                }
                catch
                { return "203.0.113.10"; }
            }
        }

        public static int DB_Port
        {
            get
            {
                try
                {
                    // A port that is not a whole number also gives the default rather than an
                    // error.
                    LIB.Env.GetEnv("DATABASE", "Port", _sb);
                    if (_sb.ToString() == "")
                    { return 14333; }
                    return Convert.ToInt32(_sb.ToString());
                }
                catch
                { return 14333; }
            }
        }

        public static string DB_ID
        {
            get
            {
                try
                {
                    LIB.Env.GetEnv("DATABASE", "ID", _sb);
                    if (_sb.ToString() == "")
                    { return "sa"; }
                    return _sb.ToString();
                }
                catch
                { return "sa"; }
            }
        }
        public static string DB_PWD
        {
            get
            {
                try
                {
                    LIB.Env.GetEnv("DATABASE", "PWD", _sb);
                    if (_sb.ToString() == "")
                    { return "YOUR_DB_PASSWORD"; }
                    return _sb.ToString();
                }
                catch
                { return "YOUR_DB_PASSWORD"; }
            }
        }
        public static string DB_Name
        {
            get
            {
                try
                {
                    LIB.Env.GetEnv("DATABASE", "Name", _sb);
                    if (_sb.ToString() == "")
                    { return "PLANT_DB"; }
                    return _sb.ToString();
                }
                catch
                { return "PLANT_DB"; }
            }
        }
        public static bool IsHigh
        {
            get
            {
                try
                {
                    LIB.Env.GetEnv("DATABASE", "HIGH", _sb);
                    // Only the exact text 1 counts as set; any other text, including one with
                    // spaces, reads as false. The settings screen writes 1 or 0.
                    if (_sb.ToString() == "1")
                    { return true; }
                    return false;
                }
                catch
                { return false; }
            }
        }
    }
}
