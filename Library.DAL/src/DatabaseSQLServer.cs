/*
 * Runs SQL text and stored procedures against SQL Server over one SqlConnection kept for the
 * object's life. Every query method opens that connection, runs its command with no time limit and
 * closes it again, also when the command throws, so the connection is closed between calls. Each
 * query comes in a text form and a stored-procedure form whose dictionary entries become
 * parameters by name. Results come back as a count, a single value, object arrays, or objects of
 * type T filled by AutoMapper from the reader's columns. The same connection is handed to the
 * TableSQLServer objects made here, which open and close it themselves.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using AutoMapper;

namespace Library.DAL
{
    /// <summary>
    /// an object to act with sql server database
    /// </summary>
    public class DatabaseSQLServer: IDatabase
    {
        /// <summary>
        /// The one connection every method opens and closes; the same object is handed to each
        /// TableSQLServer made here, so its state and connection string are shared with those
        /// tables.
        /// </summary>
        private SqlConnection m_con;

        /// <summary>
        /// Takes a full ADO.NET connection string as it is; the connection is not opened until a
        /// method needs it.
        /// </summary>
        public DatabaseSQLServer(string strConnectionString)
        {
            m_con = new SqlConnection(strConnectionString);
        }

        public DatabaseSQLServer(string strDataSource, string strInitialCatalog)
        {
            // This overload signs in with the Windows account of the process. The values are joined
            // straight into the connection string, so a ';' inside any argument adds further
            // keywords.
            m_con = new SqlConnection("Data Source=" + strDataSource + "; Initial Catalog=" + strInitialCatalog + "; Integrated Security=True;");
        }

        public DatabaseSQLServer(string strDataSource, string strInitialCatalog, string strPassword)
        {
            // Signs in as the fixed sa login with the given password, using SQL Server
            // authentication instead of the Windows account.
            m_con = new SqlConnection("Data Source=" + strDataSource + "; Initial Catalog=" + strInitialCatalog + "; User ID=sa; Password=" + strPassword + ";");
        }

        /// <summary>
        /// Same as the overload above, but with a login chosen by the caller.
        /// </summary>
        public DatabaseSQLServer(string strDataSource, string strInitialCatalog, string strUserID, string strPassword)
        {
            m_con = new SqlConnection("Data Source=" + strDataSource + "; Initial Catalog=" + strInitialCatalog + "; User ID=" + strUserID + "; Password=" + strPassword + ";");
        }


        /// <summary>
        /// readable and writable database's Connection string
        /// </summary>
        public string ConnectionString
        {
            get { return m_con.ConnectionString; }
            // SqlConnection accepts a new string only while it is closed, which holds between
            // calls because every method closes it; tables made by CreateTable and LoadTable see
            // the change too, as they use the same connection.
            set { m_con.ConnectionString = value; }
        }

        /// <summary>
        /// test a database connection
        /// </summary>
        public bool ConnectionTest()
        {
            try
            {
                // Opening shows that the server, database and login are reachable; the connection
                // is closed at once so later methods can open it again.
                m_con.Open();
                m_con.Close();
                return true;
            }
            catch (Exception)
            {
                // Any failure, whether a malformed string, an unreachable server or an already
                // open connection, becomes false with the reason dropped.
                return false;
            }
        }

        /// <summary>
        /// test a database connection with error message
        /// </summary>
        public bool ConnectionTest(out string strError)
        {
            try
            {
                m_con.Open();
                m_con.Close();
                // Success gives an empty message, so callers can show strError without checking
                // for null.
                strError = "";
                return true;
            }
            catch (Exception e)
            {
                strError = e.Message;
                return false;
            }
        }


        /// <summary>
        /// execute a database's actioning query
        /// 
        /// NONQUERY METHOD: Insert, Delete, Update
        /// </summary>
        public int ExecuteNonQuery(string strCommndText)
        {
            int iResult = -1;

            SqlCommand cmdQuery = new SqlCommand(strCommndText, m_con);
            // A timeout of 0 lets the command run with no time limit; every command in this class
            // uses the same setting.
            cmdQuery.CommandTimeout = 0;

            // The catch closes the connection before passing the error on, so a failed command
            // still leaves it closed and the next call can open it.
            try
            {
                m_con.Open();
                // Gives the number of rows changed by INSERT, UPDATE or DELETE; other statements,
                // or a batch run under SET NOCOUNT ON, give -1.
                iResult = cmdQuery.ExecuteNonQuery();
                m_con.Close();
            }
            catch (Exception e) { m_con.Close(); throw e; }

            return iResult;
        }

        /// <summary>
        /// execute a database's stored procedure
        /// 
        /// NONQUERY METHOD: proc_Insert, proc_Delete, proc_Update
        /// </summary>
        public int ExecuteNonQuery(string strStoredProcedureName, Dictionary<string, object> dicParameters)
        {
            int iResult = -1;

            SqlCommand cmdQuery = new SqlCommand(strStoredProcedureName, m_con);
            cmdQuery.CommandType = CommandType.StoredProcedure;
            cmdQuery.CommandTimeout = 0;

            // A null dictionary runs the procedure with no parameters.
            if (dicParameters != null)
            {
                // Each key becomes the parameter name, for example "@Id", with its SQL type
                // inferred from the value by AddWithValue, so keys must match the procedure's
                // parameter names.
                foreach (string strParameterName in dicParameters.Keys) cmdQuery.Parameters.AddWithValue(strParameterName, dicParameters[strParameterName]);
            }

            try
            {
                m_con.Open();
                iResult = cmdQuery.ExecuteNonQuery();
                m_con.Close();
            }
            catch (Exception e) { m_con.Close(); throw e; }

            return iResult;
        }


        /// <summary>
        /// execute a database's scalar query
        /// 
        /// SCALAR METHOD: Select
        /// </summary>
        public object ExecuteScalar(string strCommndText)
        {
            object oResult = null;

            SqlCommand cmdQuery = new SqlCommand(strCommndText, m_con);
            cmdQuery.CommandTimeout = 0;

            try
            {
                m_con.Open();
                // ExecuteScalar yields the first column of the first row: null when no row comes
                // back, DBNull.Value when that column holds NULL; the other rows and columns are
                // ignored.
                oResult = cmdQuery.ExecuteScalar();
                m_con.Close();
            }
            catch (Exception e) { m_con.Close(); throw e; }

            return oResult;
        }

        /// <summary>
        /// execute a database's stored procedure
        /// 
        /// SCALAR METHOD: proc_Select
        /// </summary>
        public object ExecuteScalar(string strStoredProcedureName, Dictionary<string, object> dicParameters)
        {
            object oResult = null;

            SqlCommand cmdQuery = new SqlCommand(strStoredProcedureName, m_con);
            cmdQuery.CommandType = CommandType.StoredProcedure;
            cmdQuery.CommandTimeout = 0;

            if (dicParameters != null)
            {
                foreach (string strParameterName in dicParameters.Keys) cmdQuery.Parameters.AddWithValue(strParameterName, dicParameters[strParameterName]);
            }

            try
            {
                m_con.Open();
                oResult = cmdQuery.ExecuteScalar();
                m_con.Close();
            }
            catch (Exception e) { m_con.Close(); throw e; }

            return oResult;
        }


        /// <summary>
        /// find if database has any data at all
        /// </summary>
        public bool IsDataFound(string strCommndText)
        {
            // True whenever a first row exists, even one whose first column is NULL, since that
            // comes back as DBNull.Value rather than null; a query returning one row with a NULL
            // first column gives true.
            if (ExecuteScalar(strCommndText) == null) return false; else return true;
        }

        /// <summary>
        /// find if database has any data at all
        /// </summary>
        public bool IsDataFound(string strStoredProcedureName, Dictionary<string, object> dicParameters)
        {
            // Same test through the stored-procedure ExecuteScalar; a procedure that returns no
            // result set also gives null and so false.
            if (ExecuteScalar(strStoredProcedureName, dicParameters) == null) return false; else return true;
        }



        /// <summary>
        /// return first record's data after filtering returned records
        /// </summary>
        public object[] GetFirstRecordData(string strCommndText)
        {
            // Stays null when the query returns no row, so callers must check for null before
            // indexing.
            object[] aoRecord = null;
            SqlCommand cmdQuery = new SqlCommand(strCommndText, m_con);
            cmdQuery.CommandTimeout = 0;

            try
            {
                m_con.Open();
                SqlDataReader dr = cmdQuery.ExecuteReader();
                if (dr.Read())
                {
                    // VisibleFieldCount leaves out hidden key columns the provider may add, so the
                    // array holds just the selected columns in order; SELECT Id, Name gives a
                    // two-element array.
                    aoRecord = new object[dr.VisibleFieldCount];
                    // Each value is copied by position as an object; NULL columns arrive as
                    // DBNull.Value, not null.
                    for (int iColIndex = 0; iColIndex < dr.VisibleFieldCount; iColIndex++) aoRecord[iColIndex] = dr[iColIndex];
                }
                // Only the first row is read; the remaining rows are dropped when the reader
                // closes.
                dr.Close();
                m_con.Close();
            }
            catch (Exception e) { m_con.Close(); throw e; }

            return aoRecord;
        }

        /// <summary>
        /// return first record's data after filtering returned records
        /// </summary>
        public object[] GetFirstRecordData(string strStoredProcedureName, Dictionary<string, object> dicParameters)
        {
            object[] aoRecord = null;
            SqlCommand cmdQuery = new SqlCommand(strStoredProcedureName, m_con);
            cmdQuery.CommandType = CommandType.StoredProcedure;
            cmdQuery.CommandTimeout = 0;

            if (dicParameters != null)
            {
                foreach (string strParameterName in dicParameters.Keys) cmdQuery.Parameters.AddWithValue(strParameterName, dicParameters[strParameterName]);
            }

            try
            {
                m_con.Open();
                SqlDataReader dr = cmdQuery.ExecuteReader();
                // Same single-row copy as the text form, taken from the procedure's first result
                // set.
                if (dr.Read())
                {
                    aoRecord = new object[dr.VisibleFieldCount];
                    for (int iColIndex = 0; iColIndex < dr.VisibleFieldCount; iColIndex++) aoRecord[iColIndex] = dr[iColIndex];
                }
                dr.Close();
                m_con.Close();
            }
            catch (Exception e) { m_con.Close(); throw e; }

            return aoRecord;
        }


        /// <summary>
        /// return first record's data from database's stored procedure after filtering returned records
        /// </summary>
        public T GetFirstRecordData<T>(string strCommndText)
        {
            T returnValue = default(T);
            SqlCommand cmdQuery = new SqlCommand(strCommndText, m_con);
            cmdQuery.CommandTimeout = 0;

            try
            {
                m_con.Open();


                SqlDataReader dr = cmdQuery.ExecuteReader();
                // Read leaves the default of T, such as null or zero, when the query returns
                // nothing.
                if (dr.Read())
                {
                    // The map from IDataReader to T is registered again on every call through
                    // AutoMapper's static Mapper before mapping; columns are matched to T's
                    // members by name.
                    Mapper.CreateMap<IDataReader, T>();
                    // DynamicMap maps the reader's current record, the first one read above.
                    returnValue = Mapper.DynamicMap<IDataReader, T>(dr);
                }

                dr.Close();
                m_con.Close();
            }
            catch (Exception e) { m_con.Close(); throw e; }

            return returnValue;
        }

        /// <summary>
        /// return first record's data from database's stored procedure after filtering returned records
        /// </summary>
        public T GetFirstRecordData<T>(string strStoredProcedureName, Dictionary<string, object> dicParameters)
        {
            T returnValue = default(T);

            SqlCommand cmdQuery = new SqlCommand(strStoredProcedureName, m_con);
            cmdQuery.CommandType = CommandType.StoredProcedure;
            cmdQuery.CommandTimeout = 0;

            if (dicParameters != null)
            {
                foreach (string strParameterName in dicParameters.Keys) cmdQuery.Parameters.AddWithValue(strParameterName, dicParameters[strParameterName]);
            }

            try
            {
                m_con.Open();

                SqlDataReader dr = cmdQuery.ExecuteReader();
                if (dr.Read())
                {

                    // Same as the text form: the first row, matched by column name onto T, or
                    // default(T) when the procedure returns no row.
                    Mapper.CreateMap<IDataReader, T>();
                    returnValue = Mapper.DynamicMap<IDataReader, T>(dr);
                }
                dr.Close();
                m_con.Close();
            }
            catch (Exception e) { m_con.Close(); throw e; }

            return returnValue;
        }


        /// <summary>
        /// return all records data after filtering returned records
        /// </summary>
        public object[][] GetRecordsData(string strCommndText)
        {
            // Collects one object array per row; a query with no rows ends in an empty array, not
            // null.
            List<object[]> lstResult = new List<object[]>();
            SqlCommand cmdQuery = new SqlCommand(strCommndText, m_con);
            cmdQuery.CommandTimeout = 0;

            try
            {
                m_con.Open();

                SqlDataReader dr = cmdQuery.ExecuteReader();
                while(dr.Read())
                {
                    // Each row gets a new array, so the returned rows share no storage; three rows
                    // of two columns give a 3-by-2 jagged array.
                    object[] aoRecord = new object[dr.VisibleFieldCount];
                    for(int iColIndex = 0; iColIndex < dr.VisibleFieldCount; iColIndex++) aoRecord[iColIndex] = dr[iColIndex];
                    lstResult.Add(aoRecord);
                }
                dr.Close();
                m_con.Close();
            }
            catch (Exception e) { m_con.Close(); throw e; }

            return lstResult.ToArray();
        }

        /// <summary>
        /// return all records data after filtering returned records
        /// </summary>
        public object[][] GetRecordsData(string strStoredProcedureName, Dictionary<string, object> dicParameters)
        {
            List<object[]> lstResult = new List<object[]>();
            SqlCommand cmdQuery = new SqlCommand(strStoredProcedureName, m_con);
            cmdQuery.CommandType = CommandType.StoredProcedure;
            cmdQuery.CommandTimeout = 0;

            if (dicParameters != null)
            {
                foreach (string strParameterName in dicParameters.Keys) cmdQuery.Parameters.AddWithValue(strParameterName, dicParameters[strParameterName]);
            }

            try
            {
                m_con.Open();

                SqlDataReader dr = cmdQuery.ExecuteReader();
                while (dr.Read())
                {
                    object[] aoRecord = new object[dr.VisibleFieldCount];
                    for (int iColIndex = 0; iColIndex < dr.VisibleFieldCount; iColIndex++) aoRecord[iColIndex] = dr[iColIndex];
                    lstResult.Add(aoRecord);
                }
                dr.Close();
                m_con.Close();
            }
            catch (Exception e) { m_con.Close(); throw e; }

            return lstResult.ToArray();
        }


        /// <summary>
        /// return all records data from database's stored procedure after filtering returned records
        /// </summary>
        public IEnumerable<T> GetRecordsData<T>(string strCommndText)
        {
            // Unlike the object[][] forms, this stays null when there are no rows, so callers must
            // handle null rather than an empty sequence.
            IEnumerable<T> result = null;
            
            SqlCommand cmdQuery = new SqlCommand(strCommndText, m_con);
            cmdQuery.CommandTimeout = 0;

            try
            {
                m_con.Open();


                SqlDataReader dr = cmdQuery.ExecuteReader();
                // HasRows is checked without reading, so the reader still stands before its first
                // row when AutoMapper walks it.
                if (dr.HasRows)
                {
                    // Maps the reader's rows into T objects, matching columns to members by name;
                    // no CreateMap call comes first here, unlike the single-row form.
                    result = Mapper.DynamicMap<IDataReader, IEnumerable<T>>(dr);
                }
                dr.Close();
                m_con.Close();
            }
            catch (Exception e) { m_con.Close(); throw e; }

            return result;
        }

        /// <summary>
        /// return all records data from database's stored procedure after filtering returned records
        /// </summary>
        public IEnumerable<T> GetRecordsData<T>(string strStoredProcedureName, Dictionary<string, object> dicParameters)
        {
            IEnumerable<T> result = null;

            SqlCommand cmdQuery = new SqlCommand(strStoredProcedureName, m_con);
            cmdQuery.CommandType = CommandType.StoredProcedure;
            cmdQuery.CommandTimeout = 0;

            if (dicParameters != null)
            {
                foreach (string strParameterName in dicParameters.Keys) cmdQuery.Parameters.AddWithValue(strParameterName, dicParameters[strParameterName]);
            }

            try
            {
                m_con.Open();

                SqlDataReader dr = cmdQuery.ExecuteReader();
                if (dr.HasRows)
                {
                    // Same mapping over the procedure's result set; no rows again gives null.
                    result = Mapper.DynamicMap < IDataReader, IEnumerable<T>>(dr);
                }
                dr.Close();
                m_con.Close();
            }
            catch (Exception e) { m_con.Close(); throw e; }

            return result;
        }


        /// <summary>
        /// create a table with transactions
        /// </summary>
        public ITable CreateTable()
        {
            // The new table shares m_con, so the table and this object must not use it at the same
            // moment, because opening an already open SqlConnection throws.
            return new TableSQLServer(m_con);
        }

        /// <summary>
        /// load a table with transactions
        /// </summary>
        public ITable LoadTable(string strCommandText, bool bIsTableUpdatable)
        {
            // Loads at once by running the text query; when bIsTableUpdatable is true, the table
            // also gets insert, update and delete commands for Save.
            return new TableSQLServer(m_con, strCommandText, bIsTableUpdatable);
        }

        /// <summary>
        /// load a table with transactions
        /// </summary>
        public ITable LoadTable(string strStoredProcedureName, Dictionary<string, object> dicParameters, bool bIsTableUpdatable)
        {
            // Same as above, through a stored procedure whose dictionary entries become
            // parameters.
            return new TableSQLServer(m_con, strStoredProcedureName, dicParameters, bIsTableUpdatable);
        }
    }
}
