using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace Library.DAL
{
    public class TableSQLServer : ITable
    {
        private SqlConnection m_con = null;
        private SqlDataAdapter m_da = null;
        private DataTable m_dt = null;
        private BindingSource m_bs = null;

        public TableSQLServer(SqlConnection con)
        {
            m_con = con;
            m_da = new SqlDataAdapter("", m_con);
            m_dt = new DataTable();
            m_bs = new BindingSource();
            m_bs.DataSource = m_dt;
        }

        public TableSQLServer(SqlConnection con, string strCommandText, bool bIsTableUpdatable) : this(con)
        {
            Load(strCommandText, bIsTableUpdatable);
        }

        public TableSQLServer(SqlConnection con, string strStoredProcedureName, Dictionary<string, object> dicParameters, bool bIsTableUpdatable)
            : this(con)
        {
            Load(strStoredProcedureName, dicParameters, bIsTableUpdatable);
        }



        /// <summary>
        /// 
        /// TABLE'S BASE DATA OBJECTS
        /// 
        /// </summary>        

        public DataTable DefaultDataTable
        {
            get { return m_dt; }
        }

        public DataView DefaultDataView
        {
            get { return m_dt.DefaultView; }
        }

        public BindingSource DefaultBindingSource
        {
            get { return m_bs; }
        }



        /// <summary>
        /// 
        /// TABLE'S ACTION METHODS
        /// 
        /// </summary>        

        /// <summary>
        /// return count of returned rows after filling table
        /// </summary>
        public int Load(string strCommandText, bool bIsTableUpdatable)
        {
            m_da.SelectCommand.CommandText = strCommandText;
            // A stored-procedure Load before this one left its type and parameters on the command.
            m_da.SelectCommand.CommandType = CommandType.Text;
            m_da.SelectCommand.Parameters.Clear();
            m_da.SelectCommand.CommandTimeout = 0;

            if (bIsTableUpdatable)
            {
                m_da.FillSchema(m_dt, SchemaType.Mapped);
                SetTableName();
                m_da.UpdateCommand = m_da.InsertCommand = m_da.DeleteCommand = null;

                SqlCommandBuilder cmdBuilder = new SqlCommandBuilder(m_da);
                m_da.UpdateCommand = cmdBuilder.GetUpdateCommand();
                m_da.DeleteCommand = cmdBuilder.GetDeleteCommand();
                m_da.InsertCommand = cmdBuilder.GetInsertCommand();

                // As with the OLE DB table, each updatable Load adds a further handler.
                m_da.RowUpdated += new SqlRowUpdatedEventHandler(da_RowUpdated);
            }

            Clear();

            m_da.Fill(m_dt);
            return m_dt.Rows.Count;
        }


        /// <summary>
        /// return count of returned rows after filling table
        /// </summary>
        public int Load(string strStoredProcedureName, Dictionary<string, object> dicParameters, bool bIsTableUpdatable)
        {
            m_da.SelectCommand.CommandText = strStoredProcedureName;
            // CommandType stays StoredProcedure until a later text Load sets it back.
            m_da.SelectCommand.CommandType = CommandType.StoredProcedure;
            m_da.SelectCommand.CommandTimeout = 0;
            // Parameters from the previous procedure call are removed so they are not sent again
            // with the new ones.
            m_da.SelectCommand.Parameters.Clear();
            if (dicParameters != null)
            {
                foreach (string strParameterName in dicParameters.Keys) m_da.SelectCommand.Parameters.AddWithValue(strParameterName, dicParameters[strParameterName]);
            }

            if (bIsTableUpdatable)
            {
                m_da.FillSchema(m_dt, SchemaType.Mapped);
                SetTableName();
                m_da.UpdateCommand = m_da.InsertCommand = m_da.DeleteCommand = null;

                SqlCommandBuilder cmdBuilder = new SqlCommandBuilder(m_da);
                m_da.UpdateCommand = cmdBuilder.GetUpdateCommand();
                m_da.DeleteCommand = cmdBuilder.GetDeleteCommand();
                m_da.InsertCommand = cmdBuilder.GetInsertCommand();

                m_da.RowUpdated += new SqlRowUpdatedEventHandler(da_RowUpdated);
            }

            Clear();

            m_da.Fill(m_dt);
            return m_dt.Rows.Count;
        }


        /// <summary>
        /// update the changed rows in table
        /// and load new rows from database
        /// </summary>
        public int Refresh(bool bPreserveChanges)
        {
            DataTable dtNewData = new DataTable();

            m_da.Fill(dtNewData);
            // When bPreserveChanges is true, edits that have not been saved are kept over the
            // refreshed database values. The two tables are matched on the primary key, so a table
            // loaded without one has its rows replaced.
            if (m_dt.PrimaryKey.Length == 0) Clear();
            m_dt.Merge(dtNewData, bPreserveChanges);
            return m_dt.Rows.Count;
        }

        /// <summary>
        /// save changed rows in table
        /// and return count of changed rows after saving
        /// </summary>
        public int Save()
        {
            return m_da.Update(m_dt);
        }

        public void Clear()
        {
            m_dt.Clear();
        }

        /// <summary>
        /// FillSchema leaves the table unnamed; da_RowUpdated reloads a row from the base table by
        /// this name.
        /// </summary>
        private void SetTableName()
        {
            m_con.Open();
            using (SqlDataReader dReader = m_da.SelectCommand.ExecuteReader(CommandBehavior.KeyInfo | CommandBehavior.SchemaOnly))
                m_dt.TableName = dReader.GetSchemaTable().Rows[0]["BaseTableName"].ToString();
            m_con.Close();
        }

        //filter record concurrency
        private void da_RowUpdated(object sender, SqlRowUpdatedEventArgs e)
        {
            //if row has been changed from another one
            if (e.RecordsAffected == 0)
            {
                e.Status = UpdateStatus.SkipCurrentRow;

                // A row deleted here has no current values to read; it is brought back first.
                if (e.Row.RowState == DataRowState.Deleted) e.Row.RejectChanges();

                object[] aKey = new object[m_dt.PrimaryKey.GetLength(0)];
                for (int i = 0; i < m_dt.PrimaryKey.GetLength(0); i++) aKey[i] = e.Row.ItemArray[m_dt.PrimaryKey[i].Ordinal];
                DataRow dr = m_dt.Rows.Find(aKey);

                //generate select query for found row           
                string strQuery = "SELECT ";
                for (int i = 0; i < m_dt.Columns.Count; i++) strQuery += m_dt.Columns[i].ColumnName+ ", ";
                strQuery = strQuery.Remove(strQuery.Length - 2);
                
                
                strQuery += " FROM " + m_dt.TableName + " WHERE ";
                // Named parameters @pk0, @pk1 and so on follow the key order. A key of two columns
                // gives "(Id = @pk0) AND (Line = @pk1)".
                for (int i = 0; i < m_dt.PrimaryKey.GetLength(0); i++) strQuery += "(" + m_dt.PrimaryKey[i].ColumnName + " = @pk" + i + ") AND ";
                // Cuts off the final "AND " and keeps the space before it.
                strQuery = strQuery.Remove(strQuery.Length - 4);
                

                //load found record to table
                SqlCommand cmd = m_con.CreateCommand();
                cmd.CommandText = strQuery;
                for (int i = 0; i < aKey.Length; i++) cmd.Parameters.AddWithValue("@pk" + i, aKey[i] ?? DBNull.Value);
                // The command runs on the connection the adapter already has open during Update.
                using SqlDataReader dReader = cmd.ExecuteReader();
                // The reader is closed even when the row was deleted elsewhere and the
                // indexer throws.
                dReader.Read();

                for (int i = 0; i < m_dt.Columns.Count; i++)
                {
                    if(!m_dt.Columns[i].ReadOnly) dr[m_dt.Columns[i].Ordinal] = dReader[i];
                }
                // Accepting the row makes the server values the new baseline, so the user's edit
                // is thrown away on purpose.
                dr.AcceptChanges();
                dReader.Close();

                //generate exception message
                string strMessage = "This row can not be updated, because it has been updated from another one\r\n\r\n";
                for (int i = 0; i < e.Row.ItemArray.GetLength(0); i++) strMessage += m_dt.Columns[i].ColumnName + ":" + e.Row.ItemArray[i] + "\r\n";
                strMessage += "\r\n\r\nIt will be loaded again ... your changes will be losted ... take care of this.";
                // The exception ends the Update call, so rows not yet processed stay unsaved with
                // their changes still pending.
                throw new Exception(strMessage);
            }
        }
    }
}
