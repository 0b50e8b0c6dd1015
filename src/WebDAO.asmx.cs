/*
 * Runs caller-supplied SQL text and stored procedures against an Oracle database and exposes each
 * as a web method. The connection string is built from a fixed data source plus user ID and
 * password read from app settings. GetRecodeSet returns its results as a DataTable. The three
 * executing methods open the shared connection themselves, close it in finally, and turn an
 * OracleException into an integer result instead of throwing.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.ComponentModel;
using System.Configuration;
using System.Web.Services;
using System.Data.OracleClient ;
using WSWebDAO.Properties;

namespace WSWebDAO
{
    /// <summary>
    /// WebService 與資料庫連線
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [ToolboxItem(false)]
    public class WebServiceDAO : System.Web.Services.WebService
    {
        static private string strDataSource = "ORADB";
        /// <summary>
        /// Static, so the credentials are read from configuration once, when the class is first
        /// used, and shared by every instance.
        /// </summary>
        static private string strUserID = ConfigurationManager.AppSettings["UserID"];
        static private string strPassword = ConfigurationManager.AppSettings["Password"];
        /// <summary>
        /// Each service instance gets its own connection object, which all four methods use.
        /// </summary>
        OracleConnection oraConn = new OracleConnection(string.Format("Data Source={0};Persist Security Info=True;User ID={1};Password={2};Unicode=True", strDataSource, strUserID, strPassword));

        [WebMethod]
        public DataTable GetRecodeSet(string strSQL)
        {
            DataTable odtbResult = new DataTable("WebDAO");
            DataSet odstResult = new DataSet();

            try
            {
                // The connection is not opened here because Fill opens a closed connection itself
                // and closes it again afterwards.
                OracleCommand ocdCommand = new OracleCommand(strSQL, oraConn);
                OracleDataAdapter odadAdapter = new OracleDataAdapter(ocdCommand);
                odadAdapter.Fill(odstResult);

            }
            catch(OracleException oe)
            {

                // On an Oracle error the result becomes one row with an Int32 CODE and a string
                // MESSAGE, so the caller gets the failure as data.
                DataColumn dcolCode = new DataColumn();
                dcolCode.DataType = System.Type.GetType("System.Int32");
                dcolCode.ColumnName = "CODE";
                odtbResult.Columns.Add(dcolCode);
                DataColumn dcolMessage = new DataColumn();
                dcolMessage.DataType = System.Type.GetType("System.String");
                dcolMessage.ColumnName = "MESSAGE";
                odtbResult.Columns.Add(dcolMessage);

                DataRow dr=odtbResult.NewRow();
                dr["CODE"]= oe.Code;
                dr["MESSAGE"]= oe.Message;
                odtbResult.Rows.Add(dr);

            }

            // Fill produced tables, so the first one replaces the "WebDAO" table. After an
            // exception the DataSet has no tables and the CODE/MESSAGE table is returned.
            if (odstResult.Tables.Count > 0)
                odtbResult = odstResult.Tables[0];

            return odtbResult;
        }

        [WebMethod]
        public int ExecuteStoredProcedure(string strProcedureName, string[] arstrParameterName, string[] arstrParameterValue)
        {
            // Nothing else assigns this on success, so a procedure that runs without an Oracle
            // error still returns -1.
            int iReturnValue = (-1);

            try
            {
                oraConn.Open();
                OracleCommand ocdCommand = new OracleCommand(strProcedureName, oraConn);
                ocdCommand.CommandType = CommandType.StoredProcedure;

                // Names and values are paired by index, so the values array must be at least as
                // long as the names array.
                for (int i = 0; i < arstrParameterName.Length; i++)
                {
                    // Every parameter is bound as a VarChar, so values reach the procedure as
                    // strings.
                    ocdCommand.Parameters.Add(arstrParameterName[i], OracleType.VarChar);
                    ocdCommand.Parameters[arstrParameterName[i]].Value = arstrParameterValue[i];              
                }
                ocdCommand.ExecuteNonQuery();
            }
            catch(OracleException oe)
            {
                // The Oracle error number replaces the -1.
                iReturnValue = oe.Code;
            }
            finally
            {
                oraConn.Close();
            }

            return iReturnValue;
        }


        [WebMethod]
        public int ExecuteNonQuery(string strSQL)
        {
            // Stays 0 when the statement runs. An Oracle error replaces it with the error number.
            int iResult = 0;

            try
            {
                oraConn.Open();
                OracleString IDBlob;
                OracleCommand ocdCommand = new OracleCommand(strSQL, oraConn);
                ocdCommand.CommandType = CommandType.Text;
                ocdCommand.ExecuteOracleNonQuery(out IDBlob);

            }
            catch (OracleException oe)
            {
                iResult = oe.Code;
            }
            finally
            {
                oraConn.Close();
            }

            return iResult;

        }

        [WebMethod]
        public int ExecuteNonQueryBlob(string strSQL, string strParameter, byte[] arbBlobValue)
        {
            int iResult = 0;

            try
            {
                oraConn.Open();
                OracleString IDBlob;
                OracleCommand ocdCommand = new OracleCommand(strSQL, oraConn);
                // The byte array is bound as a LongRaw input under strParameter, which must match
                // the parameter placeholder in strSQL.
                OracleParameter opaBlobParameter = ocdCommand.Parameters.Add(strParameter, OracleType.LongRaw);
                opaBlobParameter.Direction = ParameterDirection.Input;
                opaBlobParameter.Value = arbBlobValue;

                ocdCommand.ExecuteOracleNonQuery(out IDBlob);

            }
            catch (OracleException oe)
            {
                // As in ExecuteNonQuery, 0 means the statement ran and any other value is the
                // Oracle error number.
                iResult = oe.Code;
            }
            finally
            {
                oraConn.Close();
            }

            return iResult;

        }
    }
}
