/*
 * Keeps the rows of one SQL query in a DataTable bound to a BindingSource and writes edits back
 * through a data adapter. Load fills the table and, when updatable, first reads key schema and
 * base table name and generates insert, update and delete commands; Refresh and Save reuse that
 * adapter. When an update or delete touches no row, da_RowUpdated reloads that row, discards the
 * local edit and throws a message listing its values.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Data;
using System.Windows.Forms;

namespace Library.DAL
{
    public class TableOleDb : ITable
    {
        private OleDbConnection m_con;
        private OleDbDataAdapter m_da;
        private DataTable m_dt;
        private BindingSource m_bs;

        public TableOleDb(OleDbConnection con)
        {
            m_con = con;
            m_da = new OleDbDataAdapter("", m_con);
            m_dt = new DataTable();
            m_bs = new BindingSource();
            // Controls bound to m_bs see every later Load, Refresh or Merge without rebinding,
            // since the same DataTable is kept.
            m_bs.DataSource = m_dt;
        }

        public TableOleDb(OleDbConnection con, string strCommandText, bool bIsTableUpdatable)
            : this(con)
        {
            this.Load(strCommandText, bIsTableUpdatable);
        }

        public DataTable DefaultDataTable { get { return m_dt; } }
        public DataView DefaultDataView { get { return m_dt.DefaultView; } }
        public BindingSource DefaultBindingSource { get { return m_bs; } }

        public virtual int Load(string strCommandText, bool bIsTableUpdatable)
        {
            m_da.SelectCommand.CommandText = strCommandText;
            m_da.SelectCommand.CommandTimeout = 0;

            if (bIsTableUpdatable)
            {

                // Mapped schema brings the primary key and column constraints that the command
                // builder and Rows.Find rely on.
                m_da.FillSchema(m_dt, SchemaType.Mapped);

                // FillSchema leaves the table unnamed; da_RowUpdated reloads a row from the base
                // table by this name.
                m_con.Open();
                // Rows[0] describes the first column, so for a join the name comes from the first
                // column's table.
                using (OleDbDataReader rdr = m_da.SelectCommand.ExecuteReader(CommandBehavior.KeyInfo | CommandBehavior.SchemaOnly))
                    m_dt.TableName = rdr.GetSchemaTable().Rows[0]["BaseTableName"].ToString();
                m_con.Close();

                //No Auto-Generate Update Command When Using Q
                m_da.UpdateCommand = m_da.DeleteCommand =
                m_da.InsertCommand = null;

                //Auto-Generate commands
                OleDbCommandBuilder cmdb = new OleDbCommandBuilder(m_da);
                cmdb.QuotePrefix = "[";
                cmdb.QuoteSuffix = "]";

                // Generated commands match rows on their original values, so a row changed
                // elsewhere reaches da_RowUpdated with zero rows affected.
                m_da.UpdateCommand = cmdb.GetUpdateCommand();
                m_da.DeleteCommand = cmdb.GetDeleteCommand();
                m_da.InsertCommand = cmdb.GetInsertCommand();

                m_da.RowUpdated += new OleDbRowUpdatedEventHandler(da_RowUpdated);
            }

            // Clearing first keeps a reload from adding to the rows of an earlier load.
            this.Clear();
            m_da.Fill(m_dt);

            return m_dt.Rows.Count;
        }

        public int Load(string strStoredProcedureName, Dictionary<string, object> dicParameters, bool bIsTableUpdatable)
        {
            throw new NotImplementedException("Can not execute stored procedure over ole database.");
        }

        public virtual int Refresh(bool bPreserveChanges)
        {

            DataTable dt2 = new DataTable();
            // A separate table lets Merge decide per row whether local edits survive: true keeps
            // them, false takes the database values.
            m_da.Fill(dt2);

            // Merge matches rows by the primary key; a table loaded without one has its rows
            // replaced.
            if (m_dt.PrimaryKey.Length == 0) this.Clear();

            m_dt.Merge(dt2, bPreserveChanges);

            return m_dt.Rows.Count;
        }

        public virtual int Save()
        {
            // Sends added, changed and deleted rows through the generated commands and returns how
            // many were saved; a table loaded as not updatable has no commands for changed rows.
            return m_da.Update(m_dt);
        }

        public void Clear()
        {
            m_dt.Clear();
        }

        private void da_RowUpdated(object sender, OleDbRowUpdatedEventArgs e)
        {
            if (e.RecordsAffected == 0)
            {
                e.Status = UpdateStatus.SkipCurrentRow;

                // A row deleted here has no current values to read; it is brought back first.
                if (e.Row.RowState == DataRowState.Deleted) e.Row.RejectChanges();

                //load new copy of remote row
                object[] pk = new object[m_dt.PrimaryKey.GetLength(0)];

                for (int i = 0; i < m_dt.PrimaryKey.GetLength(0); i++)
                    pk[i] = e.Row.ItemArray[m_dt.PrimaryKey[i].Ordinal];

                DataRow dr = m_dt.Rows.Find(pk);

                //load updated row 
                string strCmnd = "SELECT ";

                for (int i = 0; i < m_dt.Columns.Count; i++)
                    strCmnd += m_dt.Columns[i].ColumnName + ", ";

                strCmnd = strCmnd.Remove(strCmnd.Length - 2);

                strCmnd += " FROM " + m_dt.TableName + " WHERE ";

                for (int i = 0; i < m_dt.PrimaryKey.GetLength(0); i++)
                    strCmnd += "(" + m_dt.PrimaryKey[i].ColumnName + " = ?) AND ";

                // Drops the trailing "AND "; with columns Id and Name, key Id and table Books the
                // command reads "SELECT Id, Name FROM Books WHERE (Id = ?)".
                strCmnd = strCmnd.Remove(strCmnd.Length - 4);

                OleDbCommand cmd = m_con.CreateCommand();
                cmd.CommandText = strCmnd;
                // OLE DB parameters are positional, so values follow the key order of the ? marks;
                // a null key is sent as DBNull.
                for (int i = 0; i < pk.Length; i++)
                    cmd.Parameters.AddWithValue("?", pk[i] ?? DBNull.Value);
                using OleDbDataReader rdr2 = cmd.ExecuteReader();
                // If the row was deleted elsewhere, Read returns false and the indexer below
                // throws; the reader is closed all the same.
                rdr2.Read();

                // The SELECT lists columns in table order, so positions match; read-only columns
                // are skipped since assigning them would throw.
                for (int i = 0; i < m_dt.Columns.Count; i++)
                {
                    if (!m_dt.Columns[i].ReadOnly)
                        dr[m_dt.Columns[i].Ordinal] = rdr2[i];
                }

                // Marks the reloaded row unchanged, so a later Save does not send it again.
                dr.AcceptChanges();

                rdr2.Close();

                //show error mssage
                string strMsg = "This row can not be updated, because it has been updated from another one\r\n\r\n";
                for (int i = 0; i < e.Row.ItemArray.GetLength(0); i++)
                    strMsg += m_dt.Columns[i].ColumnName + ":" + e.Row.ItemArray[i] + "\r\n";

                strMsg += "\r\n\r\nIt had been loaded again ... your changes had been losted ... take care of this.";
                // Throwing from the handler ends Save with this message after the row has already
                // been replaced.
                throw (new Exception(strMsg));

            }
        }
    }
}
