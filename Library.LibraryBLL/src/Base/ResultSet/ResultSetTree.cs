/*
 * Loads tree nodes by building SQL SELECT statements from the configured table, select list, extra
 * condition and order, and loading each result into the ITable, which replaces what a caller
 * reads. A caller loads a level by parent ID, a single node by ID, or text matches, then reads the
 * fields by row index straight from the DataTable rows, not from a view. The ID, text, parent-ID
 * and leaf column names serve both to build the queries and to read the fields. ParentIDValue and
 * IsLeafValue are only stored and exposed for callers.
 */
using System;
using Library.Common;
using Library.DAL;

namespace Library.LibraryBLL.Base.ResultSet
{
	public class ResultSetTree <T> where T : class
	{
		#region Variables

		protected ITable m_table;

		/// <summary>
		/// Column names are inserted into the SQL text and used as DataTable column names when
		/// reading.
		/// </summary>
		protected string m_strColID;
		protected string m_strColText;
		protected string m_strColParentID;
		protected string m_strColIsLeaf;

		/// <summary>
		/// Neither m_strCondition nor m_strOrder may be null, because LoadByCondition reads their
		/// Length; an empty string leaves that clause out.
		/// </summary>
		protected string m_strTable;
		protected string m_strColumns;
		protected string m_strCondition;
		protected string m_strOrder;

		/// <summary>
		/// These two values are not used in any query built here.
		/// </summary>
		protected object m_oParentIDValue;
		protected object m_oIsLeafValue;

		#endregion

		#region Ctor

		public ResultSetTree(ITable table, string strColID, string strColText, string strColParentID, string strColIsLeaf, string strTable, string strColumns, string strCondition, string strOrder, object oParentIDValue, object oIsLeafValue)
		{
			m_table = table;

			m_strColID = strColID;
			m_strColText = strColText;
			m_strColParentID = strColParentID;
			m_strColIsLeaf = strColIsLeaf;

			m_strTable = strTable;
			m_strColumns = strColumns;
			m_strCondition = strCondition;
			m_strOrder = strOrder;

			m_oParentIDValue = oParentIDValue;
			m_oIsLeafValue = oIsLeafValue;
		}

		#endregion

		#region Properties

		public T this[int nRowIndex]
		{
			get { return this.GetRow(nRowIndex); }
		}

		public object this[int nRowIndex, int nColumnIndex]
		{
			get { return this.GetField(nRowIndex, nColumnIndex); }
		}

		public object this[int nRowIndex, string strColumnName]
		{
			get { return this.GetField(nRowIndex, strColumnName); }
		}

		public int RowsCount
		{
			get { return m_table.DefaultDataTable.Rows.Count; }
		}

		public int ColumnsCount
		{
			get { return m_table.DefaultDataTable.Columns.Count; }
		}

		public object ParentIDValue
		{
			get { return m_oParentIDValue; }
		}

		public object IsLeafValue
		{
			get { return m_oIsLeafValue; }
		}

		#endregion

		#region Load-Methods

		public void LoadByParentID(object oParentID)
		{
			// The value enters the SQL through its string form, without quoting: a ParentID column
			// with value 5 gives "(ParentID = 5)".
			this.LoadByCondition(false, "(" + m_strColParentID + " = " + oParentID + ")");
		}

		public void LoadByID(object oID)
		{
			this.LoadByCondition(false, "(" + m_strColID + " = " + oID + ")");
		}

		public void LoadByText(string strText, bool bIsPartial, bool bIsFirstResultOnly, object oStartAfterID)
		{
			// Doubling quotes keeps the text inside the SQL string literal, but % and _ still act
			// as wildcards. Null text concatenates as empty, so partial mode becomes LIKE '%%'.
			if (strText != null) strText = strText.Replace("'", "''");
			string strCondition = "";
			if (bIsPartial) strCondition += "(" + m_strColText + " LIKE '%" + strText + "%')";
			else strCondition += "((" + m_strColText + " LIKE '" + strText + " %') OR (" + m_strColText + " LIKE '% " + strText + " %') OR (" + m_strColText + " LIKE '% " + strText + "') OR (" + m_strColText + " LIKE '" + strText + "'))";
			// Combined with the first-result-only flag, this fetches the next match after a known
			// ID, for example "AND (ID > 12)" with Top 1.
			if (oStartAfterID != null) strCondition += " AND (" + m_strColID + " > " + oStartAfterID + ")";
			this.LoadByCondition(bIsFirstResultOnly, strCondition);
		}

		public void LoadByCondition(bool bIsFirstResultOnly, string strCondition)
		{
			// With columns "ID, Name", table "Nodes", condition "(ParentID = 5)", extra condition
			// "Active = 1" and order "Name", the query is "SELECT ID, Name FROM Nodes WHERE
			// (ParentID = 5) AND Active = 1 ORDER BY Name".
			string strQuery = "SELECT ";
			if (bIsFirstResultOnly) strQuery += " Top 1 ";
			strQuery += m_strColumns + " FROM " + m_strTable + " WHERE " + strCondition;
			if (m_strCondition.Length != 0) strQuery += " AND " + m_strCondition;
			if (m_strOrder.Length != 0) strQuery += " ORDER BY " + m_strOrder;

			m_table.Load(strQuery, false);
		}

		#endregion

		#region Get-Methods

		public void Clear()
		{
			m_table.Clear();
		}

		public object GetID(int nRowIndex)
		{
			return GetField(nRowIndex, m_strColID);
		}

		public string GetText(int nRowIndex)
		{
			// ToString on a null result (row out of range) throws NullReferenceException; a DBNull
			// field gives "".
			return GetField(nRowIndex, m_strColText).ToString();
		}

		public object GetParentID(int nRowIndex)
		{
			return GetField(nRowIndex, m_strColParentID);
		}

		public object GetIsLeaf(int nRowIndex)
		{
			return GetField(nRowIndex, m_strColIsLeaf);
		}

		public T GetRow(int nRowIndex)
		{
			// Reads the same raw table row as GetField; the position -1 of an empty tree gives null.
			if (nRowIndex < 0 || nRowIndex >= m_table.DefaultDataTable.Rows.Count) return null;

			return HelperMethods.ConvertDataRow<T>(m_table.DefaultDataTable.Rows[nRowIndex]);
		}

		public T GetCurrentRow()
		{
			// Treats the binding source's Position as a raw table row index.
			return GetRow(m_table.DefaultBindingSource.Position);
		}

		public object GetField(int nRowIndex, int nColumnIndex)
		{
			// Only the upper bounds are checked; a negative index goes straight to Rows and
			// throws.
			if (nRowIndex >= m_table.DefaultDataTable.Rows.Count || nColumnIndex >= m_table.DefaultDataTable.Columns.Count) return null;

			return m_table.DefaultDataTable.Rows[nRowIndex][nColumnIndex];
		}

		public object GetField(int nRowIndex, string strColumnName)
		{
			if (nRowIndex >= m_table.DefaultDataTable.Rows.Count || !m_table.DefaultDataTable.Columns.Contains(strColumnName)) return null;

			return m_table.DefaultDataTable.Rows[nRowIndex][strColumnName];
		}

		#endregion

	}
}
