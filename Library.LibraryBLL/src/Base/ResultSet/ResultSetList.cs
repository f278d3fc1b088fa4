/*
 * Wraps an ITable and reads and writes its rows through the table's default DataView, so that
 * filters and sorts set here decide which row each index reaches. Rows are turned into T by
 * HelperMethods.ConvertDataRow. The "current" methods take the default BindingSource's Position
 * and use it as a view index in the matching index-based method. Index, column and name checks
 * return null or false instead of throwing. Filter, sort and clear all act on the same shared
 * ITable, so every other holder of that table sees the changes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Library.DAL;
using Library.Common;

namespace Library.LibraryBLL.Base.ResultSet
{
	public class ResultSetList <T> where T : class
	{
		#region Variables

		/// <summary>
		/// Holds all state; the wrapper never reloads it, and Clear empties it for every holder.
		/// </summary>
		protected ITable m_table;

		#endregion

		#region Ctor

		public ResultSetList(ITable table) {m_table = table;}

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

		/// <summary>
		/// Counts every table row and ignores RowFilter, whereas GetRow counts against the view.
		/// With 10 rows and a filter that matches 3, RowsCount is 10, FilterRowsCount is 3, and
		/// GetRow(5) returns null.
		/// </summary>
		public int RowsCount
		{
			get { return m_table.DefaultDataTable.Rows.Count; }
		}

		public int ColumnsCount
		{
			get { return m_table.DefaultDataTable.Columns.Count; }
		}

		public DataColumnCollection Columns
		{
			get { return m_table.DefaultDataTable.Columns; }
		}

		public DataTable DataTable
		{
			get { return m_table.DefaultDataTable; }
		}

		public BindingSource BindingSource
		{
			get { return m_table.DefaultBindingSource; }
		}

		public DataView DataView
		{
			get { return m_table.DefaultDataView; }
		}

		public int Position
		{
			get { return m_table.DefaultBindingSource.Position; }
			set { m_table.DefaultBindingSource.Position = value; }
		}

		public int FilterRowsCount
		{
			get { return m_table.DefaultDataView.Count; }
		}

		#endregion

		#region Get-Set-View-Methods

		/// <summary>
		/// Returns null outside the view, as for the position -1 of an empty list.
		/// </summary>
		public T GetRow(int nRowIndex)
		{
			if (nRowIndex < 0 || nRowIndex >= m_table.DefaultDataView.Count) return null;

			return HelperMethods.ConvertDataRow<T>(m_table.DefaultDataView[nRowIndex].Row);
		}

		public T GetCurrentRow()
		{
			return GetRow(m_table.DefaultBindingSource.Position);
		}

		public object GetField(int nRowIndex, int nColumnIndex)
		{
			// A database null comes back as DBNull.Value, so a null result here only means the row
			// or column was out of range.
			if (nRowIndex < 0 || nRowIndex >= m_table.DefaultDataView.Count || nColumnIndex < 0 || nColumnIndex >= m_table.DefaultDataTable.Columns.Count) return null;

			return m_table.DefaultDataView[nRowIndex][nColumnIndex];
		}

		public object GetField(int nRowIndex, string strColumnName)
		{
			if (nRowIndex < 0 || nRowIndex >= m_table.DefaultDataView.Count || !m_table.DefaultDataTable.Columns.Contains(strColumnName)) return null;

			return m_table.DefaultDataView[nRowIndex][strColumnName];
		}

		public object GetCurrentField(int nColumnIndex)
		{
			return GetField(m_table.DefaultBindingSource.Position, nColumnIndex);
		}

		public object GetCurrentField(string strColumnName)
		{
			return GetField(m_table.DefaultBindingSource.Position, strColumnName);
		}

		public bool SetField(int nRowIndex, int nColumnIndex, object value)
		{
			if (nRowIndex < 0 || nRowIndex >= m_table.DefaultDataView.Count || nColumnIndex < 0 || nColumnIndex >= m_table.DefaultDataTable.Columns.Count) return false;

			// EndEdit commits the value to the underlying row. Under a sort or filter, the edited
			// row may then move or leave the view, so the same index can afterwards point to
			// another row.
			m_table.DefaultDataView[nRowIndex].BeginEdit();
			m_table.DefaultDataView[nRowIndex][nColumnIndex] = value;
			m_table.DefaultDataView[nRowIndex].EndEdit();
			return true;
		}

		public bool SetField(int nRowIndex, string strColumnName, object value)
		{
			if (nRowIndex < 0 || nRowIndex >= m_table.DefaultDataView.Count || !m_table.DefaultDataTable.Columns.Contains(strColumnName)) return false;

			m_table.DefaultDataView[nRowIndex].BeginEdit();
			m_table.DefaultDataView[nRowIndex][strColumnName] = value;
			m_table.DefaultDataView[nRowIndex].EndEdit();
			return true;
		}

		public bool SetCurrentField(int nColumnIndex, object value)
		{
			return this.SetField(m_table.DefaultBindingSource.Position, nColumnIndex, value);
		}

		public bool SetCurrentField(string strColumnName, object value)
		{
			return this.SetField(m_table.DefaultBindingSource.Position, strColumnName, value);
		}

		#endregion

		#region Clear-Filter-Sort-Methods

		public void Clear()
		{
			m_table.Clear();
		}

		public void Sort(string strColumn, SortTypes sorttype = SortTypes.ASC)
		{
			// The enum's name becomes the direction word, so Sort("Name") sets the view's Sort to
			// "Name ASC".
			m_table.DefaultDataView.Sort = strColumn + " " + sorttype;
		}

		public void FilterByText(string strText, bool bIsPartial, string strColName)
		{
			string strFilter;
			// The text is escaped, so a quote, a wildcard or a bracket in it matches only itself.
			strText = HelperMethods.EscapeLikeValue(strText);
			// Partial mode matches any substring. Whole-word mode ORs four patterns: the word at
			// the start, in the middle, at the end, or as the whole value. "sun" therefore matches
			// "sun rises", "the sun rises", "the sun" and "sun", but not "sunset".
			if (bIsPartial) strFilter = "(" + strColName + " LIKE '%" + strText + "%')";
			else strFilter = "((" + strColName + " LIKE '" + strText + " %') OR (" + strColName + " LIKE '% " + strText + " %') OR (" + strColName + " LIKE '% " + strText + "') OR (" + strColName + " LIKE '" + strText + "'))";

			m_table.DefaultDataView.RowFilter = strFilter;
		}

		public void FilterByText(string strText, bool bIsPartial, params string[] lstColNames)
		{
			string strFilter = "";
			strText = HelperMethods.EscapeLikeValue(strText);
			foreach (string strColName in lstColNames)
			{
				if (bIsPartial) strFilter += "(" + strColName + " LIKE '%" + strText + "%') OR ";
				else strFilter += "((" + strColName + " LIKE '" + strText + " %') OR (" + strColName + " LIKE '% " + strText + " %') OR (" + strColName + " LIKE '% " + strText + "') OR (" + strColName + " LIKE '" + strText + "')) OR ";
			}

			// Each column appends a trailing " OR ", four characters that are cut off here. An
			// empty column list leaves "", and Remove(-4) then throws ArgumentOutOfRangeException.
			m_table.DefaultDataView.RowFilter = strFilter.Remove(strFilter.Length - 4);
		}

		public void FilterByCustom(string strFilter)
		{
			// The expression is used exactly as given, with no escaping.
			m_table.DefaultDataView.RowFilter = strFilter;
		}

		public void FilterClear()
		{
			// An empty RowFilter makes the view show every row again.
			m_table.DefaultDataView.RowFilter = "";
		}

		#endregion

		#region Find-Methods

		public int FindByColumn(string strColumnName, object objColumnValue)
		{
			// Returns the index of the first matching item in the binding source, or -1 when none
			// matches.
			return m_table.DefaultBindingSource.Find(strColumnName, objColumnValue);
		}

		#endregion

		#region ToList-Methods

		public IList<T> ToList()
		{
			List<T> lstResults = new List<T>();

			// Walks the view, so the list follows the current filter and sort order.
			for (int nIndex = 0; nIndex < m_table.DefaultDataView.Count; nIndex++)
				lstResults.Add(this.GetRow(nIndex));

			return lstResults;
		}

		#endregion
	}
}
