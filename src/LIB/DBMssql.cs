/*
 * Runs SQL Server stored procedures by name, turning the public properties of up to two objects
 * into parameters. Set and mProcDT both go through mProcDS, which opens a connection from the
 * shared static connection string, adds the parameters built by setProcParam, fills a DataSet and
 * reads back the @sVal and @TotalQuery output values. Errors come back through the ref error
 * argument and through the static _mSqlErrorMsg, which all callers share and which each mProcDS
 * call resets.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;

namespace NorneRix.LIB
{
    public static class DBMssql
    {
        /// <summary>
        /// Default connection string, used until setConString replaces it; mProcDS reads it each
        /// time it opens a connection.
        /// </summary>
        public static string _mConString = "Password=<password>; Persist Security Info=True;User ID=sa;" +
                                        "Initial Catalog=TMPOP_YS;Data Source=192.168.0.200";
        public static string _mSqlErrorMsg;
        /// <summary>
        /// Rebuilds the whole connection string, so the change applies to every later call from any
        /// caller.
        /// </summary>
        public static void setConString(string Password, string UserID, string Database, string IP)
        {
            _mConString = "Password=" + Password + "; Persist Security Info=True;User ID=" + UserID +
                          "; Initial Catalog=" + Database + "; Data Source=" + IP;
        }

        /// <summary>
        /// Returns only the first result table, or null when mProcDS failed or the procedure
        /// returned no result sets.
        /// </summary>
        public static DataTable mProcDT(eSP procedure, object ModelField, object CommonField, ref string strError,
    ref int? TotalQuery)
        {
            var ds = mProcDS(procedure, ModelField, CommonField, ref strError, ref TotalQuery);
            if (ds == null) return null;
            return ds.Tables.Count == 0 ? null : ds.Tables[0];
        }

        public static DataSet mProcDS(eSP procedure, object ModelField, object CommonField, ref string strError,
              ref int? TotalQuery)
        {
            SqlConnection con = null;
            try
            {
                _mSqlErrorMsg = "";
                con = new SqlConnection();
                con.ConnectionString = _mConString;
                con.Open();
                // The enum member's name is used as the stored procedure name.
                var command = new SqlDataAdapter(procedure.ToString(), con);
                command.SelectCommand.CommandType = CommandType.StoredProcedure;


                var SqlParameters = setProcParam(ModelField, CommonField);
                foreach (var p in SqlParameters) command.SelectCommand.Parameters.Add(p);


                var ds = new DataSet();
                command.Fill(ds);
                // The output parameters are read only after Fill, because their values are set
                // only once the procedure has run.
                strError = command.SelectCommand.Parameters["@sVal"].Value.ToString();
                var total = command.SelectCommand.Parameters["@TotalQuery"].Value;
                TotalQuery = Convert.ToInt32(total);
                con.Close();
                return ds;
            }
            catch (Exception e)
            {
                // con is still null if the exception came before the connection was created, hence
                // the null-conditional close.
                con?.Close();
                strError = "Exception :" + e.Message;
                _mSqlErrorMsg = "Exception :" + e.Message;
                return null;
            }
        }

        public static List<SqlParameter> setProcParam(object model1, object model2 = null)
        {
            var lstParam = new List<SqlParameter>();
            //-- 1는 검색(const) 조건이 되는 데이터
            if (model1 != null)
            {
                var modelElements = model1.GetType().GetProperties();
                foreach (var pi in modelElements)
                {
                    var val = pi.GetValue(model1, null);
                    if (val == null)
                        continue;
                    lstParam.Add(new SqlParameter("@" + pi.Name, val));
                }
            }


            if (model2 != null)
            {
                var modelElements = model2.GetType().GetProperties();
                foreach (var pi in modelElements)
                {
                    var val = pi.GetValue(model2, null);
                    if (val == null)
                        continue;
                    lstParam.Add(new SqlParameter("@" + pi.Name, val));
                }
            }
 

            //-- 프로시저에서 넘겨받는 파라미터 이름
            var p_TotalQuery = new SqlParameter("@TotalQuery", SqlDbType.Int); p_TotalQuery.Direction = ParameterDirection.Output;
            // Text returned through @sVal is limited to 200 characters.
            var p_sVal = new SqlParameter("@sVal", SqlDbType.VarChar, 200);   p_sVal.Direction = ParameterDirection.Output;

            lstParam.Add(p_TotalQuery);
            lstParam.Add(p_sVal);
            return lstParam;

        }
        private static T GetNewObject<T>()
        {
            try
            {
                return (T)typeof(T).GetConstructor(new Type[] { }).Invoke(new object[] { });
            }
            catch (Exception e)
            {

                _mSqlErrorMsg = "Exception :" + e.Message;

                return default(T);
            }
        }



        public static short Set<T>(eSP esp, T item, ref string errMsg)
        {
            try
            {
                int? TotalQuery = 0;
                string strError = string.Empty;
                var modelCommon = new Common();

                mProcDT(esp, item, modelCommon, ref strError, ref TotalQuery);

                if (strError != "") { errMsg = strError; return 0; }

                return 1;
            }
            catch
            {
                return 0;
            }

        }

    }

    /// <summary>
    /// Set passes this as the second model; while both properties are null it adds no parameters.
    /// </summary>
    class Common
    {
        public string TotalQuery { get; set; }
        public string sVal { get; set; }
    }

}
