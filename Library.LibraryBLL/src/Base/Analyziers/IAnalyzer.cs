using System;
using System.Data;
using System.Windows.Forms;

namespace Library.LibraryBLL.Base.Analyziers
{
    public enum AnalyzersTypes
    {
        Test
    }
    /// <summary>
    /// An analysis that runs a query, keeps its result rows with a current position, and can mark
    /// its hits in a page's XML.
    /// </summary>
    public interface IAnalyzer
    {
        /// <summary>
        /// Gets a value indicating the type of the analysis.
        /// </summary>
        /// <value>The type of the analysis.</value>
        AnalyzersTypes Type { get; }
        /// <summary>
        /// Gets a value indicating the title of the analysis.
        /// </summary>
        /// <value>The title.</value>
        string Title { get; }
        /// <summary>
        /// Gets the DataTable of the analysis result items.
        /// </summary>
        /// <value>The item data table.</value>
        DataTable ItemDataTable { get; }
        /// <summary>
        /// Gets the BindingSource of the analysis result items.
        /// </summary>
        /// <value>The item binding source.</value>
        BindingSource ItemBindingSource { get; }
        /// <summary>
        /// Gets the DataView of the analysis result items.
        /// </summary>
        /// <value>The item data view.</value>
        DataView ItemDataView { get; }
        /// <summary>
        /// Gets the count of the rows of the analysis result.
        /// </summary>
        /// <value>The item rows count.</value>
        int ItemRowsCount { get; }
        /// <summary>
        /// Gets the count of the columns of the analysis result.
        /// </summary>
        /// <value>The item columns count.</value>
        int ItemColumnsCount { get; }
        /// <summary>
        /// Gets or sets a value indicating the current position of the analysis result item.
        /// </summary>
        /// <value>The item position.</value>
        int ItemPosition { get; set; }
        /// <summary>
        /// Gets a value indicating whether the item has next
        /// </summary>
        /// <value><c>true</c> if this instance is item has next; otherwise, <c>false</c>.</value>
        bool IsItemHasNext { get; }
        /// <summary>
        /// Gets a value indicating whether the item has previous
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is item has previous; otherwise, <c>false</c>.
        /// </value>
        bool IsItemHasPrevious { get; }

        /// <summary>
        /// Runs the analysis with the specified parameters.
        /// </summary>
        /// <param name="parameters">The analysis parameters.</param>
        /// <returns>True if the analysis found result.</returns>
        bool Analyze(params Object[] parameters);
        /// <summary>
        /// Highlights the analysis of the result items inside the current document.
        /// </summary>
        /// <param name="strTextXML">The string text XML.</param>
        /// <param name="strTagName">Name of the string tag.</param>
        /// <returns></returns>
        string Highlight(string strTextXML, string strTagName);
        /// <summary>
        /// Loads the specified item info. It is item so there will be another element of more details of the row content.
        /// </summary>
        /// <param name="objItemID">The objItem ID.</param>
        /// <returns></returns>
        bool ItemLoad(Object objItemID);
        /// <summary>
        /// Loads the next item info.
        /// </summary>
        /// <returns></returns>
        bool ItemLoadNext();
        /// <summary>
        /// Loads the previous item info.
        /// </summary>
        /// <returns></returns>
        bool ItemLoadPrevious();
        /// <summary>
        /// Clears the item.
        /// </summary>
        void ItemClear();
        /// <summary>
        /// Gets the field.
        /// </summary>
        /// <param name="nRowIndex">Index of the row.</param>
        /// <param name="nColumnIndex">Index of the column.</param>
        /// <returns></returns>
        Object GetField(int nRowIndex, int nColumnIndex);
        /// <summary>
        /// Gets the field.
        /// </summary>
        /// <param name="nRowIndex">Index of the row.</param>
        /// <param name="strColumnName">Name of the string column.</param>
        /// <returns></returns>
        Object GetField(int nRowIndex, string strColumnName);
        /// <summary>
        /// Gets the current field.
        /// </summary>
        /// <param name="nColumnIndex">Index of the column.</param>
        /// <returns></returns>
        Object GetCurrentField(int nColumnIndex);
        /// <summary>
        /// Gets the current field.
        /// </summary>
        /// <param name="strColumnName">Name of the string column.</param>
        /// <returns></returns>
        Object GetCurrentField(string strColumnName);
        /// <summary>
        /// This Event is fired when the position of the analysis result item is changed.
        /// </summary>
        event EventHandler Item_PositionChanged;
    }
}
