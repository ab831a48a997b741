/*
 * Checks DBMssql: setProcParam turns a RecvPacket into named stored-procedure parameters that end
 * with two outputs, and Set reports a failed connection by returning 0 and filling errMsg.
 */
using System.Data;
using System.Linq;
using NorneRix.Entities;
using NorneRix.LIB;
using Xunit;

namespace NorneRix.Tests
{
    public class DBMssqlTests
    {
        [Fact]
        public void setProcParam_PassesSetPropertiesAndAddsTheOutputs()
        {
            var packet = new RecvPacket { wo_dt = "2026-12-13 08:00:00", mc_ip = "127.0.0.161", wo_cnt = 1 };

            var param = DBMssql.setProcParam(packet, new Common());

            Assert.Equal(new[] { "@wo_dt", "@mc_ip", "@wo_cnt", "@bad_cnt", "@total_cnt", "@lamp_r", "@lamp_y", "@lamp_g", "@TotalQuery", "@sVal" },
                param.Select(p => p.ParameterName));
            Assert.Equal("127.0.0.161", param[1].Value);
            Assert.Equal(1, param[2].Value);
            // Skip(8) leaves the last two, @TotalQuery and @sVal, which the procedure fills.
            Assert.All(param.Skip(8), p => Assert.Equal(ParameterDirection.Output, p.Direction));
        }

        [Fact]
        public void Set_ReturnsZeroWithTheErrorWhenTheServerCantBeReached()
        {
            // The server text ends with a Connect Timeout of one second, so the failed attempt
            // ends quickly.
            DBMssql.setConString("none", "sa", "PLANT_DB", "127.0.0.1,14333;Connect Timeout=1");
            string errMsg = string.Empty;

            Assert.Equal(0, DBMssql.Set(eSP.SP_WORKCOUNT, new RecvPacket { mc_ip = "127.0.0.161" }, ref errMsg));
            Assert.StartsWith("Exception :", errMsg);
        }
    }
}
