using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Windows.Forms;

namespace Library.DAL
{
    public class TableOleDb : ITable
    {
        private OleDbConnection m_con = null;
        private OleDbDataAdapter m_da = null;
        private DataTable m_dt = null;
        private BindingSource m_bs = null;
        

        public TableOleDb(OleDbConnection con)
        {
            m_con = con;
            m_da = new OleDbDataAdapter("", m_con);
            m_dt = new DataTable();
            m_bs = new BindingSource();
            // The binding source is bound to the one DataTable for the object's whole life. Load
            // and Clear refill that table and never replace it.
            m_bs.DataSource = m_dt;
        }

        public TableOleDb(OleDbConnection con, string strCommandText, bool bIsTableUpdatable) : this(con)
        {
            Load(strCommandText, bIsTableUpdatable);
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
        public virtual int Load(string strCommandText, bool bIsTableUpdatable)
        {
            m_da.SelectCommand.CommandText = strCommandText;
            m_da.SelectCommand.CommandTimeout = 0;

            if (bIsTableUpdatable)
            {
                // FillSchema brings in the primary key. The command builder needs it to write
                // UPDATE and DELETE statements, and the concurrency handler needs it for
                // Rows.Find.
                m_da.FillSchema(m_dt, SchemaType.Mapped);
                // The commands are set to null first so the new builder makes statements for this
                // SELECT, not for one loaded earlier.
                m_da.UpdateCommand = m_da.InsertCommand = m_da.DeleteCommand = null;

                OleDbCommandBuilder cmdBuilder = new OleDbCommandBuilder(m_da);
                // Brackets quote table and column names that contain spaces or reserved words.
                cmdBuilder.QuotePrefix = "[";
                cmdBuilder.QuoteSuffix = "]";
                
                m_da.UpdateCommand = cmdBuilder.GetUpdateCommand();
                m_da.DeleteCommand = cmdBuilder.GetDeleteCommand();
                m_da.InsertCommand = cmdBuilder.GetInsertCommand();

                // A handler is added on every updatable Load. After n loads it runs n times for
                // each row.
                m_da.RowUpdated += new OleDbRowUpdatedEventHandler(da_RowUpdated);
            }

            // Clear runs before Fill, so a reload replaces the rows instead of adding to them.
            Clear();

            m_da.Fill(m_dt);
            return m_dt.Rows.Count;
        }


        /// <summary>
        /// return count of returned rows after filling table
        /// </summary>
        public int Load(string strStoredProcedureName, Dictionary<string, object> dicParameters, bool bIsTableUpdatable)
        {
            // OLE DB has no stored procedure support here. Any call to this overload throws.
            throw new NotImplementedException("Can not execute stored procedure over ole database.");
        }


        /// <summary>
        /// update the changed rows in table
        /// and load new rows from database
        /// </summary>
        public virtual int Refresh(bool bPreserveChanges)
        {
            DataTable dtNewData = new DataTable();

            m_da.Fill(dtNewData);
            // When bPreserveChanges is true, local edits that have not been saved win over the
            // freshly read values. Rows are matched on the primary key.
            m_dt.Merge(dtNewData, bPreserveChanges);
            return m_dt.Rows.Count;
        }

        /// <summary>
        /// save changed rows in table
        /// and return count of changed rows after saving
        /// </summary>
        public virtual int Save()
        {
            // Returns the number of rows the database actually changed. Rows skipped by the
            // concurrency handler are not counted.
            return m_da.Update(m_dt);
        }

        public void Clear()
        {
            m_dt.Clear();
        }

        //filter record concurrency
        private void da_RowUpdated(object sender, OleDbRowUpdatedEventArgs e)
        {
            //if row has been changed from another one
            if (e.RecordsAffected == 0)
            {
                // SkipCurrentRow is set before the throw, so the adapter does not report its own
                // concurrency error for this row.
                e.Status = UpdateStatus.SkipCurrentRow;

                object[] aKey = new object[m_dt.PrimaryKey.GetLength(0)];
                for (int i = 0; i < m_dt.PrimaryKey.GetLength(0); i++) aKey[i] = e.Row.ItemArray[m_dt.PrimaryKey[i].Ordinal];
                DataRow dr = m_dt.Rows.Find(aKey);

                //generate select query for found row           
                string strQuery = "SELECT ";
                for (int i = 0; i < m_dt.Columns.Count; i++) strQuery += m_dt.Columns[i].ColumnName + ", ";
                strQuery = strQuery.Remove(strQuery.Length - 2);
                
                
                strQuery += " FROM " + m_dt.TableName + " WHERE ";
                for (int i = 0; i < m_dt.PrimaryKey.GetLength(0); i++) strQuery += "(" + m_dt.PrimaryKey[i].ColumnName + " = ?) AND ";
                // Remove(Length - 4) cuts off the final "AND " and keeps the space before it. For
                // example, "(A = ?) AND " becomes "(A = ?) ".
                strQuery = strQuery.Remove(strQuery.Length - 4);

                //load found record to table
                OleDbCommand cmd = m_con.CreateCommand();
                cmd.CommandText = strQuery;
                // OLE DB binds '?' markers by position, so the parameters must be added in primary
                // key order.
                for (int i = 0; i < aKey.Length; i++) cmd.Parameters.AddWithValue("?", aKey[i] ?? DBNull.Value);
                // The reader reuses the connection the adapter has open during Update, so no Open
                // call is needed here.
                OleDbDataReader dReader = cmd.ExecuteReader();
                dReader.Read();

                for (int i = 0; i < m_dt.Columns.Count; i++)
                {
                    // Read-only columns, such as identities, are skipped because assigning to them
                    // throws.
                    if (!m_dt.Columns[i].ReadOnly) dr[m_dt.Columns[i].Ordinal] = dReader[i];
                }
                // AcceptChanges marks the reloaded values as the new original values, so a later
                // Save sees no change for this row.
                dr.AcceptChanges();
                dReader.Close();

                //generate exception message
                string strMessage = "This row can not be updated, because it has been updated from another one\r\n\r\n";
                for (int i = 0; i < e.Row.ItemArray.GetLength(0); i++) strMessage += m_dt.Columns[i].ColumnName + ":" + e.Row.ItemArray[i] + "\r\n";
                strMessage += "\r\n\r\nIt had been loaded again ... your changes had been losted ... take care of this.";
                // Throwing stops the whole Update, so any rows after this one are not saved.
                throw new Exception(strMessage);
            }
        }
    }
}
