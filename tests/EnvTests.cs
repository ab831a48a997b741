/*
 * Runs Env's CSV exchange in a fresh temporary folder per test. Plans written to Send as euc-kr go
 * through ReadCSV, and WriteCSV writes out a received packet. xUnit builds a new instance per
 * test, so the constructor and Dispose bracket each one.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using NorneRix.Entities;
using NorneRix.LIB;
using Xunit;

namespace NorneRix.Tests
{
    public class EnvTests : IDisposable
    {
        /// <summary>
        /// The trailing separator lets _dir + "Send" form a path, and Env.csvFilePath receives the
        /// same form.
        /// </summary>
        readonly string _dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;

        public EnvTests()
        {
            // .NET Framework reads euc-kr as it is; .NET needs the code pages registered.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            DBMssql.setConString("none", "sa", "PLANT_DB", "127.0.0.1,14333;Connect Timeout=1");
            Directory.CreateDirectory(_dir + "Send");
            Directory.CreateDirectory(_dir + "Receive");
            Env.csvFilePath = _dir;
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        void WritePlan(string name, params string[] lines)
        {
            File.WriteAllLines(_dir + "Send" + Path.DirectorySeparatorChar + name, lines, Encoding.GetEncoding("euc-kr"));
        }

        [Fact]
        public void ReadCSV_KeepsTheFileWhenTheDatabaseRefusesAPlan()
        {
            // With Send empty, ReadCSV returns 0; once a plan is there it returns -1 and the file
            // stays.
            Assert.Equal(0, Env.ReadCSV());
            WritePlan("plan1.csv", "2026-12-13,가공기1,LOT-01,10,127.0.0.161", "2026-12-13,가공기2,LOT-02,20,127.0.0.162");

            Assert.Equal(-1, Env.ReadCSV());
            Assert.Single(Directory.GetFiles(_dir + "Send"));
        }

        [Fact]
        public void ReadCSV_LineOfFourFieldsFailsAndKeepsTheFileClosed()
        {
            // Four fields, one fewer than the five in the plans above, make a line that ReadCSV
            // rejects.
            WritePlan("plan.csv", "2026-12-13,가공기1,LOT-01,10");

            Assert.Equal(-1, Env.ReadCSV());
            string file = Directory.GetFiles(_dir + "Send").Single();
            // Fails while a reader still holds the file.
            File.Open(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
        }

        [Fact]
        public void WriteCSV_WritesThePacketToAFileNamedByTheLastOctet()
        {
            var packet = new RecvPacket { wo_dt = "2026-12-13 08:00:00", mc_ip = "127.0.0.161", wo_cnt = 1, total_cnt = 42, lamp_g = 1 };

            Assert.Equal(1, Env.WriteCSV(packet));
            // "Receive\" is a folder on Windows and part of the file's name elsewhere.
            string file = Directory.GetFiles(_dir, "*.csv", SearchOption.AllDirectories).Single();
            // The name is the last octet of mc_ip, 161, followed by fourteen digits in
            // parentheses.
            Assert.Matches(@"161\(\d{14}\)\.csv$", file);
            // wo_cnt 1 and total_cnt 42 come third and fourth, lamp_g 1 comes last, unset fields
            // show as 0, and there is no trailing newline.
            Assert.Equal("2026-12-13 08:00:00,127.0.0.161,1,42,0,0,1", File.ReadAllText(file));
        }
    }
}
