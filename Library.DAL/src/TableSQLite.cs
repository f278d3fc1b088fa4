using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Data;
using System.Data.OleDb;
using System.Windows.Forms;

namespace Library.DAL
{
    /// <summary>
    /// Holds one query result as a DataTable bound through a BindingSource, so a form edits the
    /// rows and Save writes them back through the same adapter.
    /// </summary>
    public class TableSQLite:ITable
    {
        private SQLiteConnection m_con;
        private SQLiteDataAdapter m_da;
        private DataTable m_dt;
        private BindingSource m_bs;

        public TableSQLite(SQLiteConnection con)
        {
            m_con = con;
            // The select text starts empty and is set by Load, so a table made by this constructor
            // holds no rows until Load is called.
            m_da = new SQLiteDataAdapter("", m_con);
            m_dt = new DataTable();
            m_bs = new BindingSource();
            // The binding source wraps the same DataTable that Load and Refresh fill, so bound
            // controls see each refill without being rebound.
            m_bs.DataSource = m_dt;
        }

        public TableSQLite(SQLiteConnection con, string strCommandText, bool bIsTableUpdatable)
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
            // A timeout of 0 lets a long query run without limit.
            m_da.SelectCommand.CommandTimeout = 0;

            if (bIsTableUpdatable)
            {

                // The key has to be read first, because the command builder and Rows.Find in
                // da_RowUpdated both need PrimaryKey; a query without a key cannot be saved.
                m_da.FillSchema(m_dt, SchemaType.Mapped);

                // FillSchema leaves the table unnamed; da_RowUpdated reloads a row from the base
                // table by this name.
                m_con.Open();
                using (SQLiteDataReader rdr = m_da.SelectCommand.ExecuteReader(CommandBehavior.KeyInfo | CommandBehavior.SchemaOnly))
                    m_dt.TableName = rdr.GetSchemaTable().Rows[0]["BaseTableName"].ToString();
                m_con.Close();

                //No Auto-Generate Update Command When Using Q
                m_da.UpdateCommand = m_da.DeleteCommand =
                m_da.InsertCommand = null;

                //Auto-Generate commands
                SQLiteCommandBuilder cmdb = new SQLiteCommandBuilder(m_da);
                // Bracket quoting lets column names with spaces or reserved words appear in the
                // generated SQL.
                cmdb.QuotePrefix = "[";
                cmdb.QuoteSuffix = "]";

                m_da.UpdateCommand = cmdb.GetUpdateCommand();
                m_da.DeleteCommand = cmdb.GetDeleteCommand();
                m_da.InsertCommand = cmdb.GetInsertCommand();

                // Each updatable Load adds this handler again, so calling Load twice on one table
                // makes it run twice for each row.
                m_da.RowUpdated += new EventHandler<System.Data.Common.RowUpdatedEventArgs>(da_RowUpdated);
            }

            // Clearing before Fill makes Load replace the rows rather than add to them.
            this.Clear();
            m_da.Fill(m_dt);

            return m_dt.Rows.Count;
        }

        /// <summary>
        /// Stored procedures are not supported here; this overload always throws.
        /// </summary>
        public int Load(string strStoredProcedureName, Dictionary<string, object> dicParameters, bool bIsTableUpdatable)
        {
            throw new NotImplementedException("Can not execute stored procedure over ole database.");
        }

        public virtual int Refresh(bool bPreserveChanges)
        {

            // The fresh rows go into a separate table first, so Merge can keep local edits when
            // bPreserveChanges is true and overwrite them when it is false. Merge matches rows by
            // the primary key; a table loaded without one has its rows replaced.
            DataTable dt2 = new DataTable();
            m_da.Fill(dt2);

            if (m_dt.PrimaryKey.Length == 0) this.Clear();

            m_dt.Merge(dt2, bPreserveChanges);

            return m_dt.Rows.Count;
        }

        public virtual int Save()
        {
            // Returns the number of rows written; a row hit by a concurrent change stops the save
            // with an exception from da_RowUpdated.
            return m_da.Update(m_dt);
        }

        public void Clear()
        {
            m_dt.Clear();
        }

        /// <summary>
        /// Zero rows affected means the generated WHERE found no row with the original values, so
        /// someone else changed or deleted the row. The local copy is reloaded from the database,
        /// its edits are dropped, and the user is told.
        /// </summary>
        private void da_RowUpdated(object sender, System.Data.Common.RowUpdatedEventArgs e)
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

                // Cuts the trailing ", " after the last column, for example "SELECT a, b, "
                // becomes "SELECT a, b".
                strCmnd = strCmnd.Remove(strCmnd.Length - 2);

                strCmnd += " FROM " + m_dt.TableName + " WHERE ";

                for (int i = 0; i < m_dt.PrimaryKey.GetLength(0); i++)
                    strCmnd += "(" + m_dt.PrimaryKey[i].ColumnName + " = @pk" + i + ") AND ";

                // Cuts the trailing "AND " and leaves "(k = @pk0) " as the whole condition for a
                // one-column key.
                strCmnd = strCmnd.Remove(strCmnd.Length - 4);

                using SQLiteCommand cmd = m_con.CreateCommand();
                cmd.CommandText = strCmnd;
                for (int i = 0; i < pk.Length; i++)
                    cmd.Parameters.AddWithValue("@pk" + i, pk[i]);
                using SQLiteDataReader rdr2 = cmd.ExecuteReader();
                // If the row was deleted elsewhere, Read returns false and the indexer below
                // throws; the reader is closed all the same.
                rdr2.Read();

                for (int i = 0; i < m_dt.Columns.Count; i++)
                {
                    // Read-only columns, such as an autoincrement key, are left as they are.
                    if (!m_dt.Columns[i].ReadOnly)
                        dr[m_dt.Columns[i].Ordinal] = rdr2[i];
                }

                // Marks the reloaded values as original, so the next save does not write them
                // back.
                dr.AcceptChanges();

                rdr2.Close();

                //show error mssage
                string strMsg = "This row can not be updated, because it has been updated from another one\r\n\r\n";
                for (int i = 0; i < e.Row.ItemArray.GetLength(0); i++)
                    strMsg += m_dt.Columns[i].ColumnName + ":" + e.Row.ItemArray[i] + "\r\n";

                strMsg += "\r\n\r\nIt had been loaded again ... your changes had been losted ... take care of this.";
                // Throwing here stops DataAdapter.Update, so rows after this one are not saved in
                // this call.
                throw (new Exception(strMsg));

            }
        }
    }
}
