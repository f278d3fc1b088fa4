/*
 * Serves as a base for analyzers that show the rows of a table created by an IDatabase through its
 * data table, data view and binding source. Each subclass implements Analyze to do its work, while
 * this class gives read access to fields by row and column or at the current position. Position
 * changes on the binding source are passed on as Item_PositionChanged, except while m_bIsLoading
 * is true. Stepping to the next or previous item is not supported here, and ItemLoad only
 * re-raises the position event.
 */
using Library.DAL;
using System;
using System.Data;
using System.Windows.Forms;
using System.Xml.Schema;
using System.Xml.XPath;
using System.Xml.Xsl;

namespace Library.LibraryBLL
{
    namespace Base
    {
        namespace Analyziers
        {
            internal abstract class Analyzer : IAnalyzer
            {
                protected AnalyzersTypes m_type;
                protected string m_strTitle;
                protected ITable m_table;
                /// <summary>
                /// While true, binding source position changes are not passed on to
                /// Item_PositionChanged; the constructor sets it to false.
                /// </summary>
                protected bool m_bIsLoading;

                public abstract bool Analyze(params object[] parameters);

                public Analyzer(AnalyzersTypes type, string strTitle, IDatabase db)
                {
                    m_type = type;
                    m_strTitle = strTitle;

                    m_table = db.CreateTable();
                    // Subscribing here routes every later position change on the table's binding
                    // source through DefaultBindingSource_PositionChanged.
                    m_table.DefaultBindingSource.PositionChanged += new EventHandler(DefaultBindingSource_PositionChanged);

                    m_bIsLoading = false;
                }

                // IAnalyzer members
                public AnalyzersTypes Type { get { return m_type; } }
                public string Title { get { return m_strTitle; } }
                public int ItemRowsCount { get { return m_table.DefaultDataTable.Rows.Count; } }
                public int ItemColumnsCount { get { return m_table.DefaultDataTable.Columns.Count; } }
                /// <summary>
                /// Setting this moves the binding source, which raises PositionChanged and so can
                /// raise Item_PositionChanged.
                /// </summary>
                public int ItemPosition { get { return m_table.DefaultBindingSource.Position; }
                    set { m_table.DefaultBindingSource.Position = value; }
                }
                /// <summary>
                /// Both flags are fixed at false, which matches ItemLoadNext and ItemLoadPrevious
                /// returning false.
                /// </summary>
                public bool IsItemHasNext { get { return false; } }
                public bool IsItemHasPrevious { get { return false; } }
                public DataTable ItemDataTable { get { return m_table.DefaultDataTable; } }
                public BindingSource ItemBindingSource { get { return m_table.DefaultBindingSource; } }
                public DataView ItemDataView { get { return m_table.DefaultDataView; } }
                /// <summary>
                /// The text comes back unchanged and strTagName is ignored.
                /// </summary>
                public string Highlight(string strTextXML, string strTagName)
                {
                    return strTextXML;
                }
                /// <summary>
                /// The item ID is ignored; the position handler is called directly so listeners
                /// refresh for the current row, and the result is always true.
                /// </summary>
                public bool ItemLoad(object objItemID)
                {
                    DefaultBindingSource_PositionChanged(m_table.DefaultBindingSource, EventArgs.Empty);
                    return true;
                }
                public bool ItemLoadNext()
                {
                    return false;
                }
                public bool ItemLoadPrevious()
                {
                    return false;
                }
                public void ItemClear()
                {
                    m_table.Clear();
                }
                public object GetField(int nRowIndex, int nColumnIndex)
                {
                    // Rows are counted through the view, so the index follows the view's sort and
                    // filter, while columns come from the table; with 3 visible rows, nRowIndex 3
                    // returns null.
                    if (nRowIndex >= m_table.DefaultDataView.Count || nColumnIndex >= m_table.DefaultDataTable.Columns.Count)
                        return null;

                    return m_table.DefaultDataView[nRowIndex][nColumnIndex];
                }
                public object GetField(int nRowIndex, string strColumnName)
                {
                    if (nRowIndex >= m_table.DefaultDataView.Count || !m_table.DefaultDataTable.Columns.Contains(strColumnName))
                        return null;

                    return m_table.DefaultDataView[nRowIndex][strColumnName];
                }
                public object GetCurrentField(int nColumnIndex)
                {
                    // Position -1 means the binding source has no current item, as with an empty
                    // table, so null is returned instead of indexing the view.
                    if (m_table.DefaultBindingSource.Position == -1)
                        return null;
                    return m_table.DefaultDataView[m_table.DefaultBindingSource.Position][nColumnIndex];
                }

                public object GetCurrentField(string strColumnName)
                {
                    if (m_table.DefaultBindingSource.Position == -1)
                        return null;
                    return m_table.DefaultDataView[m_table.DefaultBindingSource.Position][strColumnName];
                }
                // end of IAnalyzer members

                public event EventHandler Item_PositionChanged;
                /// <summary>
                /// The original sender and arguments are passed through, so subscribers see the
                /// binding source as the sender.
                /// </summary>
                private void DefaultBindingSource_PositionChanged(object sender, EventArgs e)
                {
                    if (m_bIsLoading)
                        return;
                    Item_PositionChanged?.Invoke(sender, e);
                }
            }
        }
    }
}
