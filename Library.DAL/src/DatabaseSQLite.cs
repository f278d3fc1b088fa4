/*
 * Offers the same query and table operations as the OLE DB class for SQLite files through
 * System.Data.SQLite, holding one connection for its whole lifetime. Each query opens the
 * connection, runs one command that a using declaration disposes when the method ends, reads its
 * result and closes the connection, also before rethrowing any failure. Raw rows come back as
 * object arrays and typed rows through AutoMapper; every overload taking a stored-procedure name
 * throws NotImplementedException. Tables come from TableSQLite on the same connection.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Data.Common;
using System.Data;
using System.Linq;
using AutoMapper;

namespace Library.DAL
{
    public class DatabaseSQLite : IDatabase
    {
        /// <summary>
        /// Protected so a subclass can reach it; handed to every TableSQLite this object creates,
        /// so all of them share one connection.
        /// </summary>
        protected SQLiteConnection m_con;

        public DatabaseSQLite(string strConnectionString)
        {
            m_con = new SQLiteConnection(strConnectionString);
        }

        /// <summary>
        /// Builds the connection string from a path and the SQLite format version; path data.db and
        /// version 3 give "Data Source=data.db; Version=3;".
        /// </summary>
        public DatabaseSQLite(string strDataSource,int nVersion)
        {
            m_con = new SQLiteConnection("Data Source=" + strDataSource + "; Version=" + nVersion.ToString() + ";"); 
        }

        /// <summary>
        /// Adds a Password key to the same string, for databases opened with a password.
        /// </summary>
        public DatabaseSQLite(string strDataSource,int nVersion, string strPassword)
        {
            m_con = new SQLiteConnection("Data Source=" + strDataSource + "; Version=" + nVersion.ToString() + "; Password=" + strPassword + ";");
        }

        public string ConnectionString
        {
            get { return m_con.ConnectionString; }
            set { m_con.ConnectionString = value; }
        }

        /// <summary>
        /// Any exception from opening or closing gives false with no detail; the other overload
        /// returns the message.
        /// </summary>
        public bool ConnectionTest() 
        {
            try
            {
                m_con.Open();
                m_con.Close();
                return true;
            }
            catch (Exception) {return false;}
        }

        /// <summary>
        /// strError is empty on success and holds the exception message on failure.
        /// </summary>
        public bool ConnectionTest(out string strError) 
        {
            try
            {
                m_con.Open();
                m_con.Close();
                strError = "";
                return true;
            }
            catch (Exception ex) 
            {
                strError = ex.Message;
                return false; 
            }
        }
        
        public int ExecuteNonQuery(string strCommndText)
        {
            int nResult = -1;

            using SQLiteCommand cmd = new SQLiteCommand(strCommndText, m_con);
            // A timeout of zero lets the command run without a time limit.
            cmd.CommandTimeout = 0;

            try
            {
                m_con.Open();
                // Returns the number of rows the statement changed.
                nResult = cmd.ExecuteNonQuery();
                m_con.Close();
            }
            catch (Exception ex)
            {
                // Closing here keeps the shared connection closed, so the next call does not find
                // it still open.
                m_con.Close();
                throw ex;
            }
            return nResult;
        }

        public int ExecuteNonQuery(string strStoredProcedureName, Dictionary<string, object> dicParameters)
        {
            throw new NotImplementedException("Can not execute stored procedure over ole database.");
        }

        public object ExecuteScalar(string strCommndText)
        {
            object result = null;

            using SQLiteCommand cmd = new SQLiteCommand(strCommndText, m_con);
            cmd.CommandTimeout = 0;

            try
            {
                m_con.Open();
                // Gives the first column of the first row, or null if no row comes back.
                result = cmd.ExecuteScalar();
                m_con.Close();
            }
            catch (Exception ex)
            {
                m_con.Close();
                throw ex;
            }
            return result;
        }

        public object ExecuteScalar(string strStoredProcedureName, Dictionary<string, object> dicParameters)
        {
            throw new NotImplementedException("Can not execute stored procedure over ole database.");
        }

        public bool IsDataFound(string strCommndText)
        {
            // An empty result maps to false; a NULL in the first column comes back as DBNull and
            // counts as found.
            return ExecuteScalar(strCommndText) != null;
        }

        public bool IsDataFound(string strStoredProcedureName, Dictionary<string, object> dicParameters)
        {
            throw new NotImplementedException("Can not execute stored procedure over ole database.");
        }
        
        public object[] GetFirstRecordData(string strCommndText)
        {
            // Remains null when the query returns nothing; only the first row is copied.
            object[] data = null;

            using SQLiteCommand cmd = new SQLiteCommand(strCommndText, m_con);
            cmd.CommandTimeout = 0;
            
            try
            {
                m_con.Open();
                SQLiteDataReader rdr = cmd.ExecuteReader();

                if (rdr.Read())
                {
                    // VisibleFieldCount counts only the selected columns, excluding hidden ones a
                    // reader may carry.
                    data = new object[rdr.VisibleFieldCount];
                    for (int i = 0; i < rdr.VisibleFieldCount; i++)
                        data[i] = rdr[i];
                }
                
                rdr.Close();
                m_con.Close();
            }
            catch (Exception ex)
            {
                m_con.Close();
                throw ex;
            }
            return data;
        }

        public object[] GetFirstRecordData(string strStoredProcedureName, Dictionary<string, object> dicParameters)
        {
            throw new NotImplementedException("Can not execute stored procedure over ole database.");
        }

        public T GetFirstRecordData<T>(string strCommndText)
        {
            T t = default(T);
            using SQLiteCommand cmd = new SQLiteCommand(strCommndText, m_con);
            cmd.CommandTimeout = 0;

            try
            {
                m_con.Open();
                SQLiteDataReader rdr = cmd.ExecuteReader();

                // The result stays default(T) when there are no rows; AutoMapper maps the reader's
                // current record, so the first one is read here.
                if (rdr.Read())
                {
                    // The map is registered before every DynamicMap call, which copies the
                    // reader's current record into a new T.
                    Mapper.CreateMap<IDataReader, T >();
                    t = Mapper.DynamicMap<IDataReader, T>(rdr);
                }

                rdr.Close();
                m_con.Close();
            }
            catch (Exception ex)
            {
                m_con.Close();
                throw ex;
            }
            return t ;
        }

        public T GetFirstRecordData<T>(string strStoredProcedureName, Dictionary<string, object> dicParameters)
        {
            throw new NotImplementedException("Can not execute stored procedure over ole database.");

        }

        public object[][] GetRecordsData(string strCommndText)
        {
            List<object[]> dataRows = new List<object[]>();
            using SQLiteCommand cmd = new SQLiteCommand(strCommndText, m_con);
            cmd.CommandTimeout = 0;

            try
            {
                m_con.Open();
                SQLiteDataReader rdr = cmd.ExecuteReader();

                while (rdr.Read())
                {
                    // One array per row in reader order; two rows of four columns give two arrays
                    // of length four, and no rows give an empty outer array.
                    object[] data = new object[rdr.VisibleFieldCount];
                    for (int i = 0; i < rdr.VisibleFieldCount; i++)
                        data[i] = rdr[i];

                    dataRows.Add(data);
                }

                rdr.Close();
                m_con.Close();
            }
            catch (Exception ex)
            {
                m_con.Close();
                throw ex;
            }
            return dataRows.ToArray();
        }

        public object[][] GetRecordsData(string strStoredProcedureName, Dictionary<string, object> dicParameters)
        {
            throw new NotImplementedException("Can not execute stored procedure over ole database.");
        }
        
        public IEnumerable<T> GetRecordsData<T>(string strCommndText)
        {
            IEnumerable<T> list = null;
            using SQLiteCommand cmd = new SQLiteCommand(strCommndText, m_con);
            cmd.CommandTimeout = 0;

            try
            {
                m_con.Open();
                SQLiteDataReader rdr = cmd.ExecuteReader();

                // With no rows this returns null rather than an empty sequence, so callers must
                // test for null.
                if (rdr.HasRows)
                {
                    list = Mapper.DynamicMap<IDataReader, IEnumerable<T>>(rdr);
                }

                rdr.Close();
                m_con.Close();
            }
            catch (Exception ex)
            {
                m_con.Close();
                throw ex;
            }

            return list;
        }

        public IEnumerable<T> GetRecordsData<T>(string strStoredProcedureName, Dictionary<string, object> dicParameters)
        {
            throw new NotImplementedException("Can not execute stored procedure over ole database.");
        }

        /// <summary>
        /// Virtual so a subclass can return another ITable; the new table stays empty until Load is
        /// called on it.
        /// </summary>
        public virtual ITable CreateTable()
        {
            return new TableSQLite(m_con); 
        }

        public ITable LoadTable(string strCommandText, bool bIsTableUpdatable)
        {
            // Builds and loads the table at once; with bIsTableUpdatable true it also gets
            // generated insert, update and delete commands.
            return new TableSQLite(m_con, strCommandText, bIsTableUpdatable);
        }

        public ITable LoadTable(string strStoredProcedureName, Dictionary<string, object> dicParameters, bool bIsTableUpdatable)
        {
            throw new NotImplementedException("Can not execute stored procedure over ole database.");
        }
    }
}
