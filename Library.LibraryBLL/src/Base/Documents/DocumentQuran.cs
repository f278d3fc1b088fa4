/*
 * Finds a position and renders the page that holds it. Each LoadBy method first runs a one-row
 * lookup that returns the page, sura, verse and word ID. LoadPage then fills the shared m_table
 * with every row of that page, but only when the qera or page has changed. GetHTML turns those
 * rows into XML, lets the selected analyzer and any search objects add highlight markup, and runs
 * the qera's cached XSL transform. Position and output live in the single Current DTO, so a load
 * must succeed before UpdateContent has rows and a qera to render. Every query replaces the
 * "param1" and "param2" markers in m_strTable with the chosen qera's word and page table names.
 */
using Library.DAL;
using Library.LibraryBLL.Base.Analyziers;
using Library.LibraryBLL.Base.Documents;
using Library.LibraryBLL.Base.Search;
using Library.LibraryBLL.Services.Options;
using Library.LibraryBLL.Services.Qeraat;
using System;
using System.Collections.Generic;
using System.Xml.Xsl;

namespace Library.LibraryBLL.Base.Documents
{
    public class DocumentQuran : IDocument<DocumentQuranDTO>
    {
        #region Members

        protected IDatabase m_db;
        /// <summary>
        /// Created once in the constructor and refilled by LoadPage; GetText reads the loaded
        /// page's rows from it.
        /// </summary>
        protected ITable m_table;
        protected string m_strTable;
        /// <summary>
        /// Column list for LoadPage. GetText reads columns by DocumentColumns names, so the list
        /// must include each of them.
        /// </summary>
        protected string m_strColumns;
        /// <summary>
        /// Appended with AND to every query; an empty string adds nothing.
        /// </summary>
        protected string m_strCondition;
        /// <summary>
        /// GetText starts a new Page or Line element whenever PageNo or LineNo changes, so this
        /// order must keep each line's rows together.
        /// </summary>
        protected string m_strOrder;
        protected IAnalyzer[] m_aAnalyzers;
        /// <summary>
        /// Stays -1 unless set to an index into m_aAnalyzers; at -1 GetXML skips the analyzer
        /// highlight pass, and each LoadBy method resets it to -1.
        /// </summary>
        protected int m_nSelectedAnalyzerIndex;
        protected SearchQuran m_search;
        protected SearchQuranAdvanced m_advancedSearch;

        /// <summary>
        /// When null, GetHTML loads "XslFile.xsl"; otherwise it loads the file named by its
        /// File_Name.
        /// </summary>
        private DimensionsDTO m_dimensions;

        /// <summary>
        /// Keyed by qera ID. The SortedList indexer throws KeyNotFoundException for an ID that is
        /// not present, which every query builder here would hit.
        /// </summary>
        internal SortedList<int, QeraFullDTO> _qeraat;
        /// <summary>
        /// The same instance is updated in place by each load, so anyone holding Current sees the
        /// changes.
        /// </summary>
        protected DocumentQuranDTO _quranDTO;

        /// <summary>
        /// Inclusive page range, 1 to 604, used by CheckPage, the Has flags and next/previous
        /// navigation.
        /// </summary>
        protected const int _pageNumberBegin = 1;
        protected const int _pageNumberEnd = 604;

        /// <summary>
        /// Member names are turned into strings for both the SQL text and the DataRow lookups, so
        /// each name must match its column's spelling exactly.
        /// </summary>
        enum DocumentColumns
        {
            ID,
            sora_name,
            Gozo,
            Sura,
            Verse,
            WordNum,
            WordText,
            FontName,
            FontCode,
            Type,
            FontUniCode,
            PageNo,
            LineNo
        }
        #endregion
        #region C'tor
        internal DocumentQuran(
            IDatabase db, 
            string strTable, 
            string strColumns, 
            string strCondition, 
            string strOrder,
            IAnalyzer[] aAnalyzers, 
            XslCompiledTransform xsltrans, 
            SortedList<int, QeraFullDTO> qeraat, 
            DimensionsDTO dimensions)
        {
            this.m_db = db;
            this.m_table = this.m_db.CreateTable();
            this.m_strTable = strTable;
            this.m_strColumns = strColumns;
            this.m_strCondition = strCondition;
            this.m_strOrder = strOrder;
            this.m_aAnalyzers = aAnalyzers;
            // Starts with no analyzer highlighting selected.
            this.m_nSelectedAnalyzerIndex = -1;
            this.m_advancedSearch = null;          
            this.m_dimensions = dimensions;

            this._qeraat = qeraat;
            this._quranDTO = new DocumentQuranDTO();
        }
        #endregion
        #region Properties
        public DocumentQuranDTO Current
        {
            get { return this._quranDTO; }
        }
        /// <summary>
        /// Setting a non-null value adds an "AdvancedHighlight" pass in GetXML. Content is not
        /// rebuilt until UpdateContent or the next load.
        /// </summary>
        public SearchQuranAdvanced AdvacedSearch
        {
	        get 
	        { 
		        return m_advancedSearch;
	        }
	        set 
	        { 
		        m_advancedSearch = value;
	        }
        }

        /// <summary>
        /// When non-null, GetXML runs its "Highlight" pass after the analyzer's. As with
        /// AdvacedSearch, Content changes only on UpdateContent or the next load.
        /// </summary>
        public SearchQuran Search
        {
            get { return this.m_search; }
            set { this.m_search = value; }
        }
        #endregion
        #region Methods

        /// <summary>
        /// Looks up the first row on the page with Verse &lt;&gt; 0 under the configured order, and
        /// points Current's sura, aya and word at it. If no row is found it returns false and
        /// leaves Current unchanged. For page 1 the result has HasPrevious false and HasNext true.
        /// </summary>
        public bool LoadByPage(int qeraId, int nPageID)
        {
            // The select order PageNo, Sura, Verse, ID must match the objData[0] to objData[3]
            // reads below. ID is qualified with "Words.", so the table expression must expose that
            // name.
            string strQuery = "SELECT " + DocumentColumns.PageNo
                + ", " + DocumentColumns.Sura
                + ", " + DocumentColumns.Verse
                + ", Words." + DocumentColumns.ID
                + " FROM " + m_strTable.Replace("param1", this._qeraat[qeraId].WordTableName).Replace("param2", this._qeraat[qeraId].PageTableName)
                + " WHERE (" + DocumentColumns.PageNo + " = " + nPageID + ") AND (" + DocumentColumns.Verse + " <> 0)";
                
            if (this.m_strCondition.Length != 0)
                strQuery += " AND " + this.m_strCondition;
            if (this.m_strOrder.Length != 0)
                strQuery += " ORDER BY " + m_strOrder;
            // A null result means no matching row. Each (int) cast unboxes and throws
            // InvalidCastException unless the column value is a boxed Int32.
            object[] objData = this.m_db.GetFirstRecordData(strQuery);
            if (objData == null)
                return false;
            // LoadPage comes first and sets QeraId and PageNum. SuraId, AyaNum and WordId must be
            // set before GetHTML, because GetText reads them to mark HitAya and HitWord.
            LoadPage(qeraId, (int)objData[0]);
            this.Current.SuraId = (int)objData[1];
            this.Current.AyaNum = (int)objData[2];
            this.Current.WordId = (int)objData[3];
            this.Current.Content = this.GetHTML();
            this.Current.HasNext = !(this.Current.PageNum == _pageNumberEnd);
            this.Current.HasPrevious = !(this.Current.PageNum == _pageNumberBegin);
            // This reset follows GetHTML, so it only affects later renders such as UpdateContent.
            this.m_nSelectedAnalyzerIndex = -1;

            return true;
        }
        /// <summary>
        /// Uses Current.QeraId. From page 603 it loads 604; from 604 it returns false without
        /// querying.
        /// </summary>
        public bool LoadNextPage()
        {
            int nPageID = this.Current.PageNum + 1;
            if (nPageID > _pageNumberEnd)
                return false;
            return this.LoadByPage(Current.QeraId, nPageID);
        }
        /// <summary>
        /// From page 1 it returns false without querying; otherwise it loads the previous page in
        /// the same qera.
        /// </summary>
        public bool LoadPreviousPage()
        {
            int nPageID = this.Current.PageNum - 1;
            if (nPageID < _pageNumberBegin)
                return false;
            return this.LoadByPage(Current.QeraId, nPageID);
        }
        /// <summary>
        /// Has no Verse &lt;&gt; 0 filter. The first row of the verse under the configured order
        /// decides the page, so a verse that runs onto a second page loads the page where it
        /// starts.
        /// </summary>
        public bool LoadBySuraAya(int qeraId, int suraId, int ayaId)
        {
            string strQuery = "SELECT " + DocumentColumns.PageNo
                + ", " + DocumentColumns.Sura
                + ", " + DocumentColumns.Verse
                + ", Words." + DocumentColumns.ID
                + " FROM " + m_strTable.Replace("param1", this._qeraat[qeraId].WordTableName).Replace("param2", this._qeraat[qeraId].PageTableName)
                + " WHERE (" + DocumentColumns.Sura + " = " + suraId 
                + ") AND (" + DocumentColumns.Verse + " = " + ayaId + ")";
            
                if (this.m_strCondition.Length != 0)
                strQuery += " AND " + this.m_strCondition;
            if (this.m_strOrder.Length != 0)
                strQuery += " ORDER BY " + m_strOrder;
            object[] objData = this.m_db.GetFirstRecordData(strQuery);
            if (objData == null)
                return false;
            LoadPage(qeraId, (int)objData[0]);
            this.Current.SuraId = (int)objData[1];
            this.Current.AyaNum = (int)objData[2];
            this.Current.WordId = (int)objData[3];
            this.Current.Content = this.GetHTML();
            this.Current.HasNext = !(this.Current.PageNum == _pageNumberEnd);
            this.Current.HasPrevious = !(this.Current.PageNum == _pageNumberBegin);
            this.m_nSelectedAnalyzerIndex = -1;

            return true;
        }
        /// <summary>
        /// Goes to the page holding the word ID in the given qera. Sura and aya come from that same
        /// row, so HitAya marks the word's whole verse.
        /// </summary>
        public bool LoadByWord(int qeraId, int wordId)
        {
            string strQuery = "SELECT " + DocumentColumns.PageNo
                + ", " + DocumentColumns.Sura
                + ", " + DocumentColumns.Verse
                + ", Words." + DocumentColumns.ID
                + " FROM " + m_strTable.Replace("param1", this._qeraat[qeraId].WordTableName).Replace("param2", this._qeraat[qeraId].PageTableName)
                + " WHERE (Words." + DocumentColumns.ID + " = " + wordId + ")";
            
                if (this.m_strCondition.Length != 0)
                strQuery += " AND " + this.m_strCondition;
            if (this.m_strOrder.Length != 0)
                strQuery += " ORDER BY " + m_strOrder;
            object[] objData = this.m_db.GetFirstRecordData(strQuery);
            if (objData == null)
                return false;
            LoadPage(qeraId, (int)objData[0]);
            this.Current.SuraId = (int)objData[1];
            this.Current.AyaNum = (int)objData[2];
            this.Current.WordId = (int)objData[3];
            this.Current.Content = this.GetHTML();
            this.Current.HasNext = !(this.Current.PageNum == _pageNumberEnd);
            this.Current.HasPrevious = !(this.Current.PageNum == _pageNumberBegin);
            this.m_nSelectedAnalyzerIndex = -1;

            return true;
        }

        /// <summary>
        /// Re-renders from the rows already in m_table without reloading them, picking up changes
        /// to Search, AdvacedSearch or the scope IDs. It needs a prior load so that Current.QeraId
        /// is a key in _qeraat.
        /// </summary>
        public void UpdateContent()
        {
            this.Current.Content = this.GetHTML();
        }

        /// <summary>
        /// "12" gives true with pageNum 12. "605" parses but is out of range, so it gives false
        /// while pageNum still holds 605. "abc" gives false with pageNum 0, which TryParse sets on
        /// failure.
        /// </summary>
        public bool CheckPage(string pageValue, out int pageNum)
        {
            if (!int.TryParse(pageValue, out pageNum))
                return false;
            if (pageNum < _pageNumberBegin || pageNum > _pageNumberEnd)
                return false;
            return true;
        }
        public bool CheckPage(string pageValue)
        {
            int pageNum;
            return CheckPage(pageValue, out pageNum);
        }

        /// <summary>
        /// Runs the same lookup as LoadByWord, but leaves Current and m_table untouched. It returns
        /// a new DTO carrying only the position fields, or null if nothing matches.
        /// </summary>
        public DocumentQuranDTO GetByWord(int qeraId, int wordId)
        {
            string strQuery = "SELECT " + DocumentColumns.PageNo
                + ", " + DocumentColumns.Sura
                + ", " + DocumentColumns.Verse
                + ", Words." + DocumentColumns.ID
                + " FROM " + m_strTable.Replace("param1", this._qeraat[qeraId].WordTableName).Replace("param2", this._qeraat[qeraId].PageTableName)
                + " WHERE (Words." + DocumentColumns.ID + " = " + wordId + ")";
                
                if (this.m_strCondition.Length != 0)
                strQuery += " AND " + this.m_strCondition;
            if (this.m_strOrder.Length != 0)
                strQuery += " ORDER BY " + m_strOrder;
            object[] objData = this.m_db.GetFirstRecordData(strQuery);
            if (objData == null)
                return null;
            DocumentQuranDTO currentDTO = new DocumentQuranDTO()
            {
                QeraId = qeraId,
                PageNum = (int)objData[0],
                SuraId = (int)objData[1],
                AyaNum = (int)objData[2],
                WordId = (int)objData[3]
            };
            return currentDTO;
        }

        string GetText()
        {
            QeraFullDTO qera = this._qeraat[this.Current.QeraId];

            // The -1 sentinels mean no element is open yet, so the first page and first line are
            // not preceded by closing tags.
            int nPageNow = -1;
            int nLineNow = -1;
            int nSuraID;
            int nVerseID;
            int nWordID = -1;
            int nType;
            string strPageName;
            string strPartNum;
            string strFontFamily;
            string strFontCode;
            string strXML = "<DocRoot>";

            // With no rows the result is just an empty DocRoot element.
            if (m_table.DefaultDataTable.Rows.Count > 0)
            {
                for (int i = 0; i < m_table.DefaultDataTable.Rows.Count; i++)
                {
                    nSuraID = (int)m_table.DefaultDataTable.Rows[i][DocumentColumns.Sura.ToString()];
                    nVerseID = (int)m_table.DefaultDataTable.Rows[i][DocumentColumns.Verse.ToString()];
                    nType = (int)m_table.DefaultDataTable.Rows[i][DocumentColumns.Type.ToString()];
                    strFontFamily = m_table.DefaultDataTable.Rows[i][DocumentColumns.FontName.ToString()].ToString();
                    strFontCode = m_table.DefaultDataTable.Rows[i][DocumentColumns.FontCode.ToString()].ToString();
                    if (nPageNow != (int)m_table.DefaultDataTable.Rows[i][DocumentColumns.PageNo.ToString()])
                    {
                        if (nPageNow != -1)
                            strXML += "</Page>";
                        // SuraName and Part come from the first row of each page.
                        strPageName = m_table.DefaultDataTable.Rows[i][DocumentColumns.sora_name.ToString()].ToString();
                        strPartNum = m_table.DefaultDataTable.Rows[i][DocumentColumns.Gozo.ToString()].ToString();
                        nPageNow = (int)m_table.DefaultDataTable.Rows[i][DocumentColumns.PageNo.ToString()];
                        // Row values go straight into single-quoted attributes. Backslashes in
                        // Path are doubled.
                        strXML += "<Page Number='" + nPageNow + "' "
                            + "SuraName='" + strPageName + "' "
                            + "Part='" + strPartNum + "' "
                            + "Path='" + (AppDomain.CurrentDomain.BaseDirectory + qera.DisplayImagesPath).Replace("\\", "\\\\") + "'>";
                    }
                    if (nLineNow != (int)m_table.DefaultDataTable.Rows[i][DocumentColumns.LineNo.ToString()])
                    {
                        if (nLineNow != -1)
                            strXML += "</Line>";
                        nLineNow = (int)m_table.DefaultDataTable.Rows[i][DocumentColumns.LineNo.ToString()];
                        // A line's Type attribute comes from the row that opens it, while each
                        // Word also carries its own row's Type.
                        strXML += "<Line Number='" + nLineNow + "' "
                        + "Type='" + nType + "'>";
                    }
                    nWordID = (int)m_table.DefaultDataTable.Rows[i][DocumentColumns.ID.ToString()];
                    strXML += "<Word WordID='" + nWordID + "' "
                            + "FontCode='" + strFontCode + "' "
                            + "FontFamily='" + strFontFamily + "' "
                            + "Type='" + nType + "' ";
                    if (nSuraID == this.Current.SuraId && nVerseID == this.Current.AyaNum)
                        strXML += "HitAya ='True' ";
                    if (nWordID == this.Current.WordId)
                        strXML += "HitWord ='True' ";
                    // HitScope applies when the word ID lies in the inclusive range
                    // ScopeBeginWordId to ScopeEndWordId.
                    if (nWordID >= this.Current.ScopeBeginWordId && nWordID <= this.Current.ScopeEndWordId)
                        strXML += "HitScope ='True' ";
                    strXML += "/>";
                }
                // Closes the last open line and page; this is reached only when rows exist.
                strXML += "</Line></Page>";
            }
            strXML += "</DocRoot>";
            return strXML;
        }
        /// <summary>
        /// The highlight passes run in a fixed order: analyzer, then Search, then AdvacedSearch.
        /// Each pass receives the previous pass's output.
        /// </summary>
        string GetXML()
        {
            string strText = "<?xml version='1.0' encoding='utf-16'?>" + this.GetText();

            // Any index above -1 is used directly into m_aAnalyzers.
            if (m_nSelectedAnalyzerIndex > -1)
                strText = m_aAnalyzers[m_nSelectedAnalyzerIndex].Highlight(strText, "Highlight");

            if (this.m_search != null)
                strText = this.m_search.Highlight(strText, "Highlight", this.Current.QeraId);

            if (this.m_advancedSearch != null)
                strText = this.m_advancedSearch.Highlight(strText, "AdvancedHighlight", this.Current.QeraId);
            return strText;
        }
        /// <summary>
        /// Loads the XSL transform for the current qera the first time it is needed and stores it
        /// on the qera object. Later calls reuse that cached transform whatever m_dimensions holds.
        /// </summary>
        string GetHTML()
        {
            QeraFullDTO qera = this._qeraat[this.Current.QeraId];
            XslCompiledTransform xslTrans = qera.XslTransform;
            if (xslTrans == null)
            {
                xslTrans = new XslCompiledTransform();
                // XsltSettings(true, true) turns on the XSLT document() function and embedded
                // script. DisplayImagesPath is concatenated directly, so it needs its own trailing
                // separator for the file to be found.
                xslTrans.Load(AppDomain.CurrentDomain.BaseDirectory + qera.DisplayImagesPath + (this.m_dimensions == null ? "XslFile.xsl" : this.m_dimensions.File_Name), new XsltSettings(true, true), null);
                qera.XslTransform = xslTrans;
            }
            return Common.HelperMethods.ConvertXmlToHtml(GetXML(), xslTrans);
        }

        /// <summary>
        /// Skips the query when the qera and page match Current, so repeat loads on one page reuse
        /// the rows already in m_table. QeraId and PageNum are written before the query runs.
        /// </summary>
        void LoadPage(int qeraId, int nPageID)
        {
            if ((this.Current.QeraId != qeraId) || (this.Current.PageNum != nPageID))
            {
                this.Current.QeraId = qeraId;
                this.Current.PageNum = nPageID;
                QeraFullDTO qera = this._qeraat[this.Current.QeraId];
                // Unlike the lookup queries, this one selects m_strColumns for every row of the
                // page with no Verse filter.
                string strQuery = "SELECT " + m_strColumns
                    + " FROM " + m_strTable.Replace("param1", qera.WordTableName).Replace("param2", qera.PageTableName)
                    + " WHERE (" + DocumentColumns.PageNo + " = " + this.Current.PageNum + ")";
                
                    if (this.m_strCondition.Length != 0)
                    strQuery += " AND " + this.m_strCondition;
                if (this.m_strOrder.Length != 0)
                    strQuery += " ORDER BY " + m_strOrder;
                m_table.Load(strQuery, false);
            }
        }
        #endregion
    }
}
