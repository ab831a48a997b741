/*
 * Wraps the Win32 INI profile functions for the settings file and moves work data through two CSV
 * folders. ReadCSV loads work-plan rows from the Send folder into the database. WriteCSV puts one
 * received packet into a new file in the Receive folder. SaveAsFile appends log lines to a text
 * file for each day. The CSV and log methods report failure through a return value, or swallow it,
 * rather than throwing.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

using NorneRix.Entities;
namespace NorneRix.LIB
{
    public static class Env
    {
        /// <summary>
        /// The INI file that GetEnv and SetEnv use. It lies inside the folder that SaveAsFile logs
        /// to.
        /// </summary>
        public static string FilePath = @"C:\IOTLog\Env.ini";
        /// <summary>
        /// Base folder for the Send and Receive subfolders. It must end with a backslash, because
        /// the subfolder names are appended to it directly.
        /// </summary>
        public static string csvFilePath = @"C:\SmartData\";
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);
        public static void GetEnv(string section, string key, StringBuilder temp)
        {
            // Reads at most the buffer's capacity, so callers must pass a buffer large enough
            // for their values.
            GetPrivateProfileString(section, key, "", temp, temp.Capacity, FilePath);
        }
        public static void SetEnv(string section, string key, string temp)
        {
            // Creates the section or key if needed. The return value is ignored, so a failed write
            // goes unnoticed.
            WritePrivateProfileString(section, key, temp, FilePath);
        }
        /// <summary>
        /// Returns 1 once a file has been fully stored and deleted, 0 when the Send folder has no
        /// CSV file, and -1 on any error, including a missing folder. Only the first file in the
        /// listing is handled per call, so emptying the folder takes repeated calls.
        /// </summary>
        public static short ReadCSV()
        {
            System.IO.StreamReader sr = null;
            try
            {
                var files = System.IO.Directory.GetFiles(csvFilePath + "Send", "*.csv");
                if (files.Length > 0)
                {
                    foreach (var f in files)
                    {
                        sr = new System.IO.StreamReader(f, Encoding.GetEncoding("euc-kr"));
                        while (!sr.EndOfStream)
                        {
                            var read = sr.ReadLine();
                            string[] splited = read.Split(',');
                            WORK_PLAN wp = new WORK_PLAN();
                            // Column order is date, machine name, lot, count, IP; a line with
                            // fewer than five fields or a non-numeric count throws and gives -1,
                            // and the file stays.
                            wp.wo_dt = splited[0];
                            wp.mc_ip = splited[4];
                            wp.mc_nm = splited[1];
                            wp.lot_no = splited[2];
                            wp.wo_cnt = Convert.ToInt32(splited[3]);
                            string message = string.Empty;
                            // A zero result from the database save stops the file at this line,
                            // and the remaining lines are not read. The returned message is
                            // discarded by the catch.
                            if (DBMssql.Set(eSP.SP_WORKPLAN, wp, ref message) == 0)
                                throw new Exception(message);
                        }
                        sr.Close();
                        // The file is deleted only after every line has been saved to the
                        // database; SP_WORKPLAN skips a row it already holds, so a file read
                        // again after a failure adds no row twice.
                        System.IO.File.Delete(f);
                        return 1;
                    }
                }
                return 0;
            }
            catch (Exception ex)
            { sr?.Close(); return -1; }
        }
        public static short WriteCSV(RecvPacket packet)
        {
            try
            {

                // The file name is the fourth dot-separated part of mc_ip plus a timestamp to the
                // second in parentheses. An mc_ip with fewer than four parts throws and gives -1.
                using (System.IO.StreamWriter sw = new System.IO.StreamWriter(csvFilePath + @"Receive\" + packet.mc_ip.Split('.')[3] + System.DateTime.Now.ToString("(yyyyMMddHHmmss)")+".csv"))
                {
                    // Writes one line of seven unquoted fields in this order, with no line break
                    // at the end. A comma inside any field shifts the columns for the reader.
                    var str = string.Format("{0},{1},{2},{3},{4},{5},{6}", packet.wo_dt, packet.mc_ip, packet.wo_cnt, packet.total_cnt,
                        packet.lamp_r, packet.lamp_y, packet.lamp_g);
                    sw.Write(str);
                }
                return 1;
            }
            catch (Exception ex)
            {
                return -1;
            }
        }
    }
    public static class SaveAsFile
    {
        public static string filePath = @"C:\IOTLog";
        /// <summary>
        /// 로그 작성
        /// </summary>
        public static void Write(string log)
        {
            try
            {
                // Builds the path log folder, year, month and then a yyyy-MM-dd.txt file, creating
                // folders as needed. Lines are appended, so each day gets one file, and any I/O
                // error loses the line silently.
                if (!System.IO.Directory.Exists(filePath))
                {
                    System.IO.Directory.CreateDirectory(filePath);
                }
                {
                    //새로운 년도 처리
                    if (!System.IO.Directory.Exists(filePath + @"\" + System.DateTime.Now.ToString("yyyy")))
                    {
                        System.IO.Directory.CreateDirectory(filePath + @"\" + System.DateTime.Now.ToString("yyyy"));
                        System.IO.Directory.CreateDirectory(filePath + @"\" + System.DateTime.Now.ToString("yyyy") + @"\" + System.DateTime.Now.ToString("MM"));
                    }
                    else
                    {
                        //월처리
                        if (!System.IO.Directory.Exists(filePath + @"\" + System.DateTime.Now.ToString("yyyy") + @"\" + System.DateTime.Now.ToString("MM")))
                        {
                            System.IO.Directory.CreateDirectory(filePath + @"\" + System.DateTime.Now.ToString("yyyy") + @"\" + System.DateTime.Now.ToString("MM"));
                        }
                    }
                    var _fileName = filePath + @"\" + System.DateTime.Now.ToString("yyyy") + @"\" + System.DateTime.Now.ToString("MM") + @"\" + System.DateTime.Now.ToString("yyyy-MM-dd") + ".txt";
                    using (System.IO.StreamWriter sw = new System.IO.StreamWriter(_fileName, true))
                    {
                        sw.WriteLine(log);
                        sw.Close();
                    }
                }

            }
            catch
            { }

        }
    }
}
