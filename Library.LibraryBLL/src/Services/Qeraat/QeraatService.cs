/*
 * Loads the qera catalogue once at construction into a list keyed by ID. Later calls look up each
 * qera's table names there and substitute them, with other values, into query templates read from
 * the configuration XML node. GetQuranWords turns a word range into styled text runs, adding
 * per-sura introductions, brackets and citations; CreateProgram hands those runs to a program
 * factory, and GetQeraPreview renders them as right-to-left HTML. The advanced CreateSearch builds
 * one SQL query per search word, groups the hits by aya, and then filters the ayat by the
 * requested word order. The Document and Search objects are built lazily on first access and
 * reused after that.
 */
namespace Library.LibraryBLL.Services.Qeraat
{
    using Base.Documents;
    using Base.ResultSet;
    using Base.Search;
    using Common;
    using DAL;
    using Options;
    using Programs;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Xml;

    public class QeraatService
    {
        private IDatabase m_db = null;
        /// <summary>
        /// Configuration node whose children (Queries/..., Document, Search, SearchAdvanced) hold
        /// the query templates and attributes that every method reads.
        /// </summary>
        private XmlNode m_xn = null;
        private DimensionsDTO m_dimensions = null;

        private string _generalFontName = null;

        /// <summary>
        /// Every qera row loaded at construction, keyed by ID. All lookups by qeraId go through
        /// this list, so an ID that was not loaded makes the indexer throw KeyNotFoundException.
        /// </summary>
        private SortedList<int, QeraFullDTO> _qeraat = null;

        /// <summary>
        /// Created on the first read of the Document property and kept for later reads; _search
        /// works the same way for Search.
        /// </summary>
        private DocumentQuran _doc = null;

        private SearchQuran _search = null;

        public QeraatService(IDatabase db, XmlNode xn, DimensionsDTO dimensions)
        {
            m_db = db;
            m_xn = xn;
            m_dimensions = dimensions;

            _generalFontName = m_xn.Attributes["GeneralFont"].Value;

            XmlNode xnAll = m_xn.SelectSingleNode("Queries/All");
            ResultSetList<QeraFullDTO> rslt_qer = new ResultSetList<QeraFullDTO>(m_db.LoadTable(xnAll.Attributes["Query"].Value, false));

            _qeraat = new SortedList<int, QeraFullDTO>();
            for (int i = 0; i < rslt_qer.RowsCount; i++)
            {
                QeraFullDTO qera = rslt_qer[i];
                // SortedList.Add throws ArgumentException if the All query returns two rows with
                // the same ID.
                _qeraat.Add(qera.ID, qera);
            }

            _doc = null;
            _search = null;
        }

        public DocumentQuran Document
        {
            get
            {
                if (_doc == null)
                    _doc = CreateDocument();
                return _doc;
            }
        }

        public SearchQuran Search
        {
            get
            {
                if (_search == null)
                    _search = CreateSearch();
                return _search;
            }
        }

        /// <summary>
        /// Fills param1 of the Queries/List template with the language ID; the cached qera list is
        /// not consulted here.
        /// </summary>
        public ResultSetList<QeraDTO> LoadQeraatAll(int languageId)
        {
            XmlNode xnAll = m_xn.SelectSingleNode("Queries/List");

            string query = xnAll.Attributes["Query"].Value.Replace("param1", languageId.ToString());
            return new ResultSetList<QeraDTO>(m_db.LoadTable(query, false));
        }

        public ResultSetList<SuraDTO> LoadSwarByQera(int qeraId, int languageId)
        {
            XmlNode xnAll = m_xn.SelectSingleNode("Queries/Swar");

            // The sura table name comes from the cached qera row, so qeraId must be a key loaded
            // by the constructor.
            string query = xnAll.Attributes["Query"].Value.Replace("param1", _qeraat[qeraId].SuraTableName).Replace("param2", languageId.ToString());
            return new ResultSetList<SuraDTO>(m_db.LoadTable(query, false));
        }

        public ResultSetList<WordDTO> LoadWords(int qeraId, int suraId, int ayaNum)
        {
            QeraFullDTO qera = _qeraat[qeraId];
            XmlNode xnWord = m_xn.SelectSingleNode("Queries/Word");

            // Reads the words of one aya from the qera's own word table (param1), with the sura
            // and aya numbers in param2 and param3.
            string query = xnWord.Attributes["Query"].Value.Replace("param1", qera.WordTableName).Replace("param2", suraId.ToString()).Replace("param3", ayaNum.ToString());
            return new ResultSetList<WordDTO>(m_db.LoadTable(query, false));
        }

        /// <summary>
        /// Builds the same run list that the preview uses, but for the chosen program type, and
        /// passes it to ProgrameFactory.
        /// </summary>
        public Programs.Program CreateProgram(ProgramType program, int qeraId, int fromWordId, int toWordId, OptionsDTO options)
        {
            List<ExportDTO> listExports = GetQuranWords(program, qeraId, fromWordId, toWordId, options);
            return ProgrameFactory.Get(program, listExports);
        }

        /// <summary>
        /// Searches the words of the qera with key 1, whatever qera the caller is using, and
        /// returns null when nothing matches. It builds a readable description in SearchInfo and
        /// one SELECT per search word joined by UNION ALL. It loads the matching word rows and
        /// groups them into one result row per aya. In All mode with more than one word, it then
        /// deletes the ayat and word rows that fail the order rule before wrapping both tables in a
        /// SearchQuranAdvanced.
        /// </summary>
        public SearchQuranAdvanced CreateSearch(int languageId, string strText, SearchTextWords searchwords, SearchTextType searchtype, SearchTextOrder searchorder, bool isMissSpellCheck)
        {
            QeraFullDTO qeraAsim = _qeraat[1];
            // Search Information
            string SearchInfo = "خط: " + qeraAsim.Name + "، بحث عن: " + strText + "، ";
            // The order wording is added only in All mode, because order filtering below runs only
            // in that mode.
            switch (searchwords)
            {
                case SearchTextWords.All:
                    SearchInfo += "كل الكلمات ";
                    switch (searchorder)
                    {
                        case SearchTextOrder.Disordered:
                            SearchInfo += "متباعدة غير مرتبة";
                            break;
                        case SearchTextOrder.Semiordered:
                            SearchInfo += "متباعدة مرتبة";
                            break;
                        case SearchTextOrder.Ordered:
                            SearchInfo += "متتالية";
                            break;
                    }
                    break;
                case SearchTextWords.Any:
                    SearchInfo += "بعض الكلمات";
                    break;
            }
            SearchInfo += "، ";
            switch (searchtype)
            {
                case SearchTextType.Exact:
                    SearchInfo += "مطابق";
                    break;
                case SearchTextType.Stem:
                    SearchInfo += "باللواصق";
                    break;
                case SearchTextType.Root:
                    SearchInfo += "بالجذر";
                    break;
            }

            // Normalization runs after SearchInfo is built, so the description shows the text as
            // typed.
            if (isMissSpellCheck)
                strText = HelperMethods.NormalizeMissSpell(strText);

            // Words are split on spaces only, and each word's position becomes its WordID in the
            // query, which the order checks compare against. The text must hold at least one
            // non-blank word; otherwise union_all stays empty and the Remove below gets a negative
            // index and throws.
            string[] strWords = strText.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            string union_all = "";
            string select_statement = "*";
            // Joins the word index to the word and sura tables and to the translated sura names;
            // param1 and param2 become the table names of the qera with key 1.
            string from_statement = "((Quran_WordsInx AS WordsInx INNER JOIN param1 AS Words ON WordsInx." + qeraAsim.WordInxColumnName + " = Words.ID) INNER JOIN param2 AS Swar ON WordsInx.Sura = Swar.ID) INNER JOIN System_LangLookupValues AS TransaltedSwar ON Swar.ID = TransaltedSwar.ItemID";
            from_statement = from_statement.Replace("param1", qeraAsim.WordTableName).Replace("param2", qeraAsim.SuraTableName);
            for (int index = 0; index < strWords.Length; index++)
            {
                // Single quotes are doubled so the word can sit inside a SQL string literal.
                string escapedWord = strWords[index].Replace("'", "''");
                switch (searchtype)
                {
                    // Exact uses LIKE without wildcards on WordText2, so the whole column must
                    // match the word.
                    case SearchTextType.Exact:
                        union_all += "SELECT " + index + " As WordID, " + select_statement + " FROM " + from_statement
                                     + " WHERE (TransaltedSwar.TypeId = 1) AND (TransaltedSwar.LangId = " + languageId + ") AND (WordText2 LIKE '" + escapedWord + "') UNION ALL ";
                        break;
                    // Stem looks for the word inside WordText3 with a Latin or Arabic comma on
                    // both sides, using the bracket character class of LIKE.
                    case SearchTextType.Stem:
                        union_all += "SELECT " + index + " As WordID, " + select_statement + " FROM " + from_statement
                                     + " WHERE (TransaltedSwar.TypeId = 1) AND (TransaltedSwar.LangId = " + languageId + ") AND (WordText3 LIKE '%[,،]" + escapedWord + "[,،]%') UNION ALL ";
                        break;
                    // Root matches every word whose RootText equals the root of any word that the
                    // Stem pattern finds.
                    case SearchTextType.Root:
                        union_all += "SELECT " + index + " As WordID, " + select_statement + " FROM " + from_statement
                                     + " WHERE (TransaltedSwar.TypeId = 1) AND (TransaltedSwar.LangId = " + languageId + ") AND RootText IN (SELECT RootText FROM Quran_WordsInx WHERE (WordText3 LIKE '%[,،]" + escapedWord + "[,،]%')) UNION ALL ";
                        break;
                }
            }
            // Each SELECT ends in " UNION ALL " (11 characters); removing the last 10 leaves one
            // trailing space, which the SQL tolerates.
            union_all = union_all.Remove(union_all.Length - 10);

            // 1) Find all the words which follow the criterion
            ITable by_WordsTbl = m_db.LoadTable("SELECT * FROM (" + union_all + ") AS SearchWords", false);
            // No word met any criterion, so there is no result.
            if (by_WordsTbl.DefaultDataTable.Rows.Count == 0)
                return null;

            // 2) The results list is the only aya and its sura that content the words of this criterion
            ResultSetList<SearchQuranAdvancedDTO> rslt_result = new ResultSetList<SearchQuranAdvancedDTO>(m_db.LoadTable("SELECT " + qeraAsim.ID + " AS QeraId, TransaltedSwar.ItemID AS SuraId, TransaltedSwar.Value AS SuraName, Words.Verse AS AyaNum, Words.PageNo AS PageNum FROM (" + union_all + ") AS Results "
                                                                      + "GROUP BY TransaltedSwar.ItemID, TransaltedSwar.Value, Words.Verse, Words.PageNo", false));

            // With Any mode or a single word, each grouped aya already qualifies, so no filtering
            // is needed.
            if (searchwords == SearchTextWords.All && strWords.Length > 1)
            {
                // Walks the result rows from last to first; each iteration keeps or deletes one
                // aya together with its word rows.
                for (int i_result = rslt_result.RowsCount - 1; i_result >= 0; i_result--)
                {
                    // Hits of this aya sorted by position in the aya, so the order checks can
                    // follow the WordNum sequence.
                    List<DataRow> dra_Words = by_WordsTbl.DefaultDataTable.Select("(Swar.ID = " + rslt_result.DataTable.Rows[i_result]["SuraId"] + ") AND (Words.Verse = " + rslt_result.DataTable.Rows[i_result]["AyaNum"] + ")", "WordsInx.WordNum").ToList();

                    // Fewer hits than search words means at least one word is absent, so the aya
                    // is dropped in every order mode.
                    if (dra_Words.Count < strWords.Length)
                    {
                        DeleteWordsAndAya(rslt_result, i_result, dra_Words);
                    }
                    else
                    {
                        switch (searchorder)
                        {
                            // Each search-word index x must appear as some row's WordID. When x is
                            // absent, the inner loop ends with y equal to Count, which stops the
                            // outer loop early; x then stays below the word count and the aya is
                            // dropped.
                            case SearchTextOrder.Disordered:
                                int x = 0;
                                int y = 0;

                                for (x = 0; x < strWords.Length; x++)
                                {
                                    for (y = 0; y < dra_Words.Count; y++)
                                        if (x == (int)dra_Words[y]["WordID"])
                                            break;
                                    if (y == dra_Words.Count)
                                        break;
                                }
                                if (x != strWords.Length)
                                    DeleteWordsAndAya(rslt_result, i_result, dra_Words);
                                break;
                            case SearchTextOrder.Ordered:
                                // Scans backwards, trying to match the whole phrase ending at hit
                                // kk: row n must carry WordID j and a WordNum one less than the
                                // row after it. A full match (j reaches -1) sets kk to the chain's
                                // first row, so scanning resumes before the chain and keeps it; a
                                // failed match removes only row kk. Example with words a b and
                                // hits a@5, b@6, b@9: b@9 fails and is removed, then b@6 and a@5
                                // match, so two rows remain and the aya stays.
                                for (int kk = dra_Words.Count - 1; kk >= 0; kk--)
                                {
                                    int n = kk;
                                    int tmp_WordsInx_WordNum = (int)dra_Words[n]["WordsInx.WordNum"];

                                    int j;
                                    for (j = strWords.Length - 1; j >= 0; j--)
                                    {
                                        // The n != -1 test ends the chain when it runs past the
                                        // first hit.
                                        if (n != -1 && j == (int)dra_Words[n]["WordID"] && tmp_WordsInx_WordNum == (int)dra_Words[n]["WordsInx.WordNum"])
                                        {
                                            n--;
                                            tmp_WordsInx_WordNum--;
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }

                                    if (j == -1)
                                        kk = ++n;
                                    else
                                        DeleteWord(kk, dra_Words);
                                }
                                // Only rows inside complete chains survive, so a count below the
                                // word count means no chain was found.
                                if (dra_Words.Count < strWords.Length)
                                    DeleteWordsAndAya(rslt_result, i_result, dra_Words);
                                break;
                            case SearchTextOrder.Semiordered:
                                // Walks forward expecting WordID 0, 1, 2… in turn, and removes any
                                // hit that is not the expected next word; after a full cycle, jj
                                // restarts at 0. Gaps between the words are allowed because
                                // WordNum is not compared. Example with words a b and hits b, a,
                                // b: the first b is removed, then a and b match, so two rows
                                // remain and the aya stays.
                                for (int ii = 0; ii < dra_Words.Count; )
                                {
                                    int jj = 0;

                                    while (jj < strWords.Length)
                                    {
                                        // The hits ran out partway through a cycle; the rows
                                        // already kept stay as they are.
                                        if (ii == dra_Words.Count)
                                            break;
                                        if (jj == (int)dra_Words[ii]["WordID"])
                                            jj++;
                                        else
                                        {
                                            DeleteWord(ii, dra_Words);
                                            // DeleteWord shifted the next row into index ii, and
                                            // the ii++ below brings ii back to that row.
                                            ii--;
                                        }
                                        ii++;
                                    }
                                }
                                if (dra_Words.Count < strWords.Length)
                                    DeleteWordsAndAya(rslt_result, i_result, dra_Words);
                                break;
                        }
                    }
                }

                // Commits the Delete marks so the deleted word and result rows leave both tables
                // before they are passed on.
                by_WordsTbl.DefaultDataTable.AcceptChanges();
                rslt_result.DataTable.AcceptChanges();

                // Every aya was filtered out.
                if (by_WordsTbl.DefaultDataTable.Rows.Count == 0)
                    return null;
            }

            XmlNode xnAll = m_xn.SelectSingleNode("SearchAdvanced");
            return new SearchQuranAdvanced(SearchTypes.AdvancedQuran, m_db, xnAll, _qeraat, by_WordsTbl, rslt_result, SearchInfo);
        }

        /// <summary>
        /// Renders the qera's configured preview word range as a self-contained right-to-left HTML
        /// page. It overwrites four settings on the caller's options object, switching off the
        /// introductions and the citation line, so the caller sees those changed values afterwards.
        /// </summary>
        public string GetQeraPreview(int qeraId, OptionsDTO options)
        {
            options.IsBeforeTakhreejKal = false;
            options.IsBeforeTakhreejBasmala = false;
            options.IsBeforeTakhreejEstyaza = false;
            options.TakhreejLine = TakhreejLine.None;

            QeraFullDTO qera = _qeraat[qeraId];
            // MsWord is passed, but here the program type could only affect the Kal introduction,
            // which is switched off above.
            List<ExportDTO> operations = GetQuranWords(ProgramType.MsWord, qeraId, qera.PreviewWordFrom, qera.PreviewWordTo, options);

            // The page disables the context menu and text selection, and centres the text both
            // ways inside a full-size table.
            string str = "<html dir=\"rtl\" lang=\"ar\"><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-16\"/></head><body oncontextmenu=\"return false;\" onselectstart=\"return false;\" style=\"overflow:hidden; margin:0;\">"
                       + "<table width=\"100%\" height=\"100%\"><tr><td style=\"text-align:center; vertical-align:middle; cursor:default;\">"
                       + "<p dir=\"RTL\" style=\"direction: rtl; unicode-bidi:bidi-override; text-align:center;\">";
            // One span per run. Spaces become &#160; so the repeated word spacing is not collapsed
            // by HTML, and the colour is written as lowercase hex.
            foreach (ExportDTO item in operations)
                str += string.Format("<span style=\"font-size:{0}pt; font-family:'{1}'; color:{2};{3}\">{4}</span>", item.Fontsize, item.FontName, HelperMethods.ConverterColorHex(item.FontColor).ToLower(), item.IsFontBold ? " font-weight:bold;" : "", item.Text.Replace(" ", "&#160;"));
            str += "</p></td></tr></table></body></html>";

            // Line breaks inside run text, such as those after a sura or a citation, become <br/>
            // tags.
            return str.Replace("\r\n", "<br/>");
        }

        #region Helper Methods

        /// <summary>
        /// Marks each word row of the aya and the aya's result row as deleted; the draWords list
        /// itself is left unchanged.
        /// </summary>
        private void DeleteWordsAndAya(ResultSetList<SearchQuranAdvancedDTO> resultsList, int resultsListIndex, List<DataRow> draWords)
        {
            for (int i = 0; i < draWords.Count; i++)
                draWords[i].Delete();
            resultsList.DataTable.Rows[resultsListIndex].Delete();
        }

        /// <summary>
        /// Marks the row deleted and also removes it from the list, so every later index in
        /// draWords shifts down by one; the Ordered and Semiordered loops depend on this shift.
        /// </summary>
        private static void DeleteWord(int nWordIndex, List<DataRow> draWords)
        {
            draWords[nWordIndex].Delete();
            draWords.RemoveAt(nWordIndex);
        }

        private DocumentQuran CreateDocument()
        {
            XmlNode xnAll = m_xn.SelectSingleNode("Document");
            // The table, columns, condition and order of the document all come from attributes of
            // the Document node.
            return new DocumentQuran(m_db, xnAll.Attributes["Table"].Value, xnAll.Attributes["Columns"].Value, xnAll.Attributes["Condition"].Value, xnAll.Attributes["Order"].Value, null, null, _qeraat, m_dimensions);
        }

        private SearchQuran CreateSearch()
        {
            XmlNode xnAll = m_xn.SelectSingleNode("Search");
            return new SearchQuran(SearchTypes.Quran, m_db, xnAll, _qeraat, "");
        }

        /// <summary>
        /// Turns the words from fromWordId to toWordId into styled runs. Each change of sura opens
        /// a new block: the previous sura is closed with its bracket, its citation and a line
        /// break. Then come the optional Kal, Estyaza and Basmala introductions, the opening
        /// bracket and the first word, and later words are appended according to their Type. An
        /// empty word range returns an empty list.
        /// </summary>
        private List<ExportDTO> GetQuranWords(ProgramType program, int qeraId, int fromWordId, int toWordId, OptionsDTO options)
        {
            List<ExportDTO> listExports = new List<ExportDTO>();

            QeraFullDTO qera = _qeraat[qeraId];
            XmlNode xnAll = m_xn.SelectSingleNode("Queries/Export");

            // Defining the words to export.
            string sqlAddWords = xnAll.Attributes["Query"].Value.Replace("param1", qera.WordTableName).Replace("param2", qera.PageTableName).Replace("param3", qera.SuraTableName).Replace("param4", fromWordId.ToString()).Replace("param5", toWordId.ToString());
            ResultSetList<WordFullDTO> rslt_words = new ResultSetList<WordFullDTO>(m_db.LoadTable(sqlAddWords, false));
            if (rslt_words.RowsCount == 0)
                return listExports;

            bool isUnicode = options.QuranFont == QuranFont.Unicode;

            // nSuraId starts at 0, so the first word opens a block as long as its Sura is not 0.
            // takhreejVerseBegin and takhreejVerseEnd track the verse span for the citation.
            int nSuraId = 0, takhreejVerseBegin = 0, takhreejVerseEnd = 0;
            string takhreejSura = "";
            string currentFontName = "";
            WordFullDTO word = null;

            for (int i = 0; i < rslt_words.RowsCount; i++)
            {
                // Defining the Font of the word.
                word = rslt_words[i];
                // Unicode output uses the qera's single Unicode font; otherwise each word uses its
                // own glyph font.
                currentFontName = isUnicode ? qera.UnicodeFontName : word.FontName;
                // Defining the Export.

                if (nSuraId != word.Sura)
                {
                    if (i != 0)
                    {
                        // The closing pieces of the previous sura are stamped with the new word's
                        // font, page and line.
                        AddSuraPracketAndTakhreej(listExports, takhreejSura, takhreejVerseBegin, takhreejVerseEnd, options, currentFontName, word.PageNo, word.LineNo, isUnicode, program);
                        AddToExportList(listExports, ExportType.Introduction, "\r\n", currentFontName, options.QuranFontSize, options.QuranColor, options.IsQuranBold, word.PageNo, word.LineNo, isUnicode, program);
                    }

                    if (options.IsBeforeTakhreejKal)
                    {
                        // The Kal phrase is written as text in the takhreej font, except for
                        // non-Unicode PowerPoint output, which uses a glyph in the word font.
                        if (isUnicode || program != ProgramType.MsPowerPoint)
                            AddToExportList(listExports, ExportType.Introduction, "قَالَ تَعَالَى : ", options.TakhreejFontName, options.QuranFontSize, options.QuranColor, options.IsQuranBold, word.PageNo, word.LineNo, isUnicode, program);
                        else
                            AddToExportList(listExports, ExportType.Introduction, string.Format("&#{0}; ", 0xF8D8), currentFontName, options.QuranFontSize, options.QuranColor, options.IsQuranBold, word.PageNo, word.LineNo, isUnicode, program);
                    }
                    if (options.IsBeforeTakhreejEstyaza)
                    {
                        if (isUnicode)
                            AddToExportList(listExports, ExportType.Introduction, "أَعُوذُ بِ&#1649;للَّهِ مِنَ &#1649;لشَّي&#1761;طَ&#1648;نِ &#1649;لرَّجِيمِ ", "KFGQPC_HAFS_Uthmanic_Script_H", options.QuranFontSize, options.QuranColor, options.IsQuranBold, word.PageNo, word.LineNo, isUnicode, program);
                        else
                            AddToExportList(listExports, ExportType.Introduction, string.Format("&#{0};&nbsp;&#{1}; ", 0xF8DE, 0xF8DF), currentFontName, options.QuranFontSize, options.QuranColor, options.IsQuranBold, word.PageNo, word.LineNo, isUnicode, program);
                    }
                    // No Basmala is added before sura 9 verse 1. For sura 1 it is added only for
                    // qera 1 when the range starts after verse 1, or for qera 2 at any verse.
                    // Suras 95 and 97, and suras 75, 83, 90 and 104, use their own variants at
                    // verse 1, and every other sura start, including one in the middle of a sura,
                    // gets the default form.
                    if (options.IsBeforeTakhreejBasmala && (word.Sura != 9 || word.Verse != 1))
                    {
                        if (word.Sura == 1)
                        {
                            // الفاتحة
                            if (qeraId == 1 && word.Verse != 1) // Must be not the first aya && Hafs Qera.
                            {
                                if (isUnicode)
                                    AddToExportList(listExports, ExportType.Introduction, "بِس&#1761;مِ &#1649;للَّهِ &#1649;لرَّح&#1761;مَ&#1648;نِ &#1649;لرَّحِيمِ ", currentFontName, options.QuranFontSize, options.QuranColor, options.IsQuranBold, word.PageNo, word.LineNo, isUnicode, program);
                                else
                                    AddToExportList(listExports, ExportType.Introduction, string.Format("&#{0};&nbsp;&#{1}; ", 0xF8DB, 0xF8DC), currentFontName, options.QuranFontSize, options.QuranColor, options.IsQuranBold, word.PageNo, word.LineNo, isUnicode, program);
                            }
                            else if (qeraId == 2)
                            {
                                // Warsh Qera
                                if (isUnicode)
                                    AddToExportList(listExports, ExportType.Introduction, "بِسْمِ اِ&#1772;للَّهِ اِ&#1772;لرَّحْمَ&#1648;نِ اِ&#1772;لرَّحِيمِ ", currentFontName, options.QuranFontSize, options.QuranColor, options.IsQuranBold, word.PageNo, word.LineNo, isUnicode, program);
                                else
                                    AddToExportList(listExports, ExportType.Introduction, string.Format("&#{0};&nbsp;&#{1}; ", 0xF8DB, 0xF8DC), currentFontName, options.QuranFontSize, options.QuranColor, options.IsQuranBold, word.PageNo, word.LineNo, isUnicode, program);
                            }
                        }
                        else if ((word.Sura == 95 || word.Sura == 97) && word.Verse == 1)
                        {
                            // التين والقدر
                            if (isUnicode)
                            {
                                // Unicode text exists only for qeraat 1 and 2, and any other
                                // qeraId throws here and in the two similar branches below;
                                // non-Unicode output does not check qeraId.
                                if (qeraId == 1)
                                    AddToExportList(listExports, ExportType.Introduction, "بِّس&#1761;مِ &#1649;للَّهِ &#1649;لرَّح&#1761;مَ&#1648;نِ &#1649;لرَّحِيمِ ", currentFontName, options.QuranFontSize, options.QuranColor, options.IsQuranBold, word.PageNo, word.LineNo, isUnicode, program);
                                else if (qeraId == 2)
                                    AddToExportList(listExports, ExportType.Introduction, "بِسْمِ اِ&#1772;للَّهِ اِ&#1772;لرَّحْمَ&#1648;نِ اِ&#1772;لرَّحِيمِ ", currentFontName, options.QuranFontSize, options.QuranColor, options.IsQuranBold, word.PageNo, word.LineNo, isUnicode, program);
                                else
                                    throw new Exception("This qera not handled");
                            }
                            else
                                AddToExportList(listExports, ExportType.Introduction, string.Format("&#{0};&nbsp;&#{1}; ", 0xF8DA, 0xF8DC), currentFontName, options.QuranFontSize, options.QuranColor, options.IsQuranBold, word.PageNo, word.LineNo, isUnicode, program);
                        }
                        else if ((word.Sura == 75 || word.Sura == 83 || word.Sura == 90 || word.Sura == 104) && word.Verse == 1)
                        {
                            // القيامة والمطففين والبلد والهمزة
                            if (isUnicode)
                            {
                                if (qeraId == 1)
                                    AddToExportList(listExports, ExportType.Introduction, "بِس&#1761;مِ &#1649;للَّهِ &#1649;لرَّح&#1761;مَ&#1648;نِ &#1649;لرَّحِيمِ ", currentFontName, options.QuranFontSize, options.QuranColor, options.IsQuranBold, word.PageNo, word.LineNo, isUnicode, program);
                                else if (qeraId == 2)
                                    AddToExportList(listExports, ExportType.Introduction, "بِسْمِ اِ&#1772;للَّهِ اِ&#1772;لرَّحْمَ&#1648;نِ اِ&#1772;لرَّحِيمِ&#1750; ", currentFontName, options.QuranFontSize, options.QuranColor, options.IsQuranBold, word.PageNo, word.LineNo, isUnicode, program);
                                else
                                    throw new Exception("This qera not handled");
                            }
                            else
                                AddToExportList(listExports, ExportType.Introduction, string.Format("&#{0};&nbsp;&#{1}; ", 0xF8DB, 0xF8D9), currentFontName, options.QuranFontSize, options.QuranColor, options.IsQuranBold, word.PageNo, word.LineNo, isUnicode, program);
                        }
                        else
                        {
                            if (isUnicode)
                            {
                                if (qeraId == 1)
                                    AddToExportList(listExports, ExportType.Introduction, "بِس&#1761;مِ &#1649;للَّهِ &#1649;لرَّح&#1761;مَ&#1648;نِ &#1649;لرَّحِيمِ ", currentFontName, options.QuranFontSize, options.QuranColor, options.IsQuranBold, word.PageNo, word.LineNo, isUnicode, program);
                                else if (qeraId == 2)
                                    AddToExportList(listExports, ExportType.Introduction, "بِسْمِ اِ&#1772;للَّهِ اِ&#1772;لرَّحْمَ&#1648;نِ اِ&#1772;لرَّحِيمِ ", currentFontName, options.QuranFontSize, options.QuranColor, options.IsQuranBold, word.PageNo, word.LineNo, isUnicode, program);
                                else
                                    throw new Exception("This qera not handled");
                            }
                            else
                                AddToExportList(listExports, ExportType.Introduction, string.Format("&#{0};&nbsp;&#{1}; ", 0xF8DB, 0xF8DC), currentFontName, options.QuranFontSize, options.QuranColor, options.IsQuranBold, word.PageNo, word.LineNo, isUnicode, program);
                        }
                    }
                    if (options.QuranPracket != Prackets.None)
                    {
                        // Opening bracket code point = 2p - 1 + base, where p is the style's enum
                        // value: p = 1 gives base + 1 and p = 2 gives base + 3, so each style is
                        // two code points apart.
                        if (isUnicode)
                            AddToExportList(listExports, ExportType.Prackets, string.Format("&#{0};&#160;", (int)options.QuranPracket + ((int)options.QuranPracket - 1) + 0xFD5E), currentFontName, options.QuranFontSize, options.QuranColor, options.IsQuranBold, word.PageNo, word.LineNo, isUnicode, program);
                        else
                            AddToExportList(listExports, ExportType.Prackets, string.Format("&#{0};&#160;", (int)options.QuranPracket + ((int)options.QuranPracket - 1) + 0xF8DF), currentFontName, options.QuranFontSize, options.QuranColor, options.IsQuranBold, word.PageNo, word.LineNo, isUnicode, program);
                    }

                    // The first word of a sura always goes out as a plain word run, whatever its
                    // Type.
                    nSuraId = word.Sura;
                    takhreejSura = word.SuraName;
                    takhreejVerseBegin = takhreejVerseEnd = word.Verse;
                    AddToExportList(listExports, ExportType.Words, string.Format("{0}", isUnicode ? word.FontUniCode : ("&#" + word.FontCode + ";")), currentFontName, options.QuranFontSize, options.QuranColor, options.IsQuranBold, word.PageNo, word.LineNo, isUnicode, program);
                }
                else
                {
                    // Later words are routed by Type. Type 2 gets the waqf colour; 3 and 7/8
                    // become HezbSagda runs, with 7/8 also in the HezbSagda colour; 6 gets a
                    // non-breaking space before it. Any other type is a word preceded by
                    // QuranSpace spaces.
                    if (word.Type == 2) // Waqf(وقف) 
                        AddToExportList(listExports, ExportType.Waqf, string.Format("{0}", isUnicode ? word.FontUniCode : ("&#160;&#" + word.FontCode + ";")), currentFontName, options.QuranFontSize, options.QuranWaqfColor, options.IsQuranBold, word.PageNo, word.LineNo, isUnicode, program);
                    else if (word.Type == 3) // Aya Number (رقم الاية)
                        AddToExportList(listExports, ExportType.HezbSagda, string.Format("{0}", isUnicode ? word.FontUniCode : ("&#160;&#" + word.FontCode + ";")), currentFontName, options.QuranFontSize, options.QuranColor, options.IsQuranBold, word.PageNo, word.LineNo, isUnicode, program);
                    else if (word.Type == 6) // Bsmala (صفحة البسملة)
                        AddToExportList(listExports, ExportType.Words, string.Format("{0}{1}", "&#160;", isUnicode ? word.FontUniCode : ("&#" + word.FontCode + ";")), currentFontName, options.QuranFontSize, options.QuranColor, options.IsQuranBold, word.PageNo, word.LineNo, isUnicode, program);
                    else if ((word.Type == 7) || (word.Type == 8)) // Saged(سجدة)
                        AddToExportList(listExports, ExportType.HezbSagda, string.Format("{0}", isUnicode ? word.FontUniCode : ("&#160;&#" + word.FontCode + ";")), currentFontName, options.QuranFontSize, options.QuranHezbSagdaColor, options.IsQuranBold, word.PageNo, word.LineNo, isUnicode, program);
                    else
                        AddToExportList(listExports, ExportType.Words, string.Format("{0}{1}", string.Concat(Enumerable.Repeat(" ", options.QuranSpace)), isUnicode ? word.FontUniCode : ("&#" + word.FontCode + ";")), currentFontName, options.QuranFontSize, options.QuranColor, options.IsQuranBold, word.PageNo, word.LineNo, isUnicode, program);
                    
                    // Each later word extends the citation's verse span.
                    takhreejVerseEnd = word.Verse;
                }
            }
            // Closes the last sura; word holds the final row, which exists because an empty result
            // returned earlier.
            AddSuraPracketAndTakhreej(listExports, takhreejSura, takhreejVerseBegin, takhreejVerseEnd, options, currentFontName, word.PageNo, word.LineNo, isUnicode, program);

            return listExports;
        }

        /// <summary>
        /// Appends the closing bracket, if any, then the citation: the sura name and the verse span
        /// in square brackets. Begin 5 and end 5 give [5], 5 and 6 give [5، 6], and 5 and 9 give
        /// [5-9]. TakhreejLine.New puts a line break before the citation, and it always ends with
        /// one.
        /// </summary>
        private void AddSuraPracketAndTakhreej(List<ExportDTO> exports, string takhreejSura, int takhreejVerseBegin, int takhreejVerseEnd, OptionsDTO options, string fontName, int pageNum, int lineNum, bool isUnicode, ProgramType program)
        {
            if (options.QuranPracket != Prackets.None)
            {
                // For the same style, the closing code point is one below the opening one in
                // Unicode and one above it otherwise.
                if (isUnicode)
                    AddToExportList(exports, ExportType.Prackets, string.Format("&#160;&#{0}; ", (int)options.QuranPracket + ((int)options.QuranPracket - 1) + 0xFD5D), fontName, options.QuranFontSize, options.QuranColor, options.IsQuranBold, pageNum, lineNum, isUnicode, program);
                else
                    AddToExportList(exports, ExportType.Prackets, string.Format("&#160;&#{0}; ", (int)options.QuranPracket + ((int)options.QuranPracket - 1) + 0xF8E0), fontName, options.QuranFontSize, options.QuranColor, options.IsQuranBold, pageNum, lineNum, isUnicode, program);
            }
            if (options.TakhreejLine != TakhreejLine.None)
            {
                string strVerseRange = "";
                if (takhreejVerseBegin != takhreejVerseEnd)
                {
                    if (takhreejVerseBegin + 1 == takhreejVerseEnd)
                        strVerseRange = "، ";
                    else
                        strVerseRange = "-";
                    strVerseRange += takhreejVerseEnd;
                }

                // The citation uses the takhreej font, size and colour and is never bold.
                AddToExportList(exports, ExportType.Takhreej, string.Format("{0}{1}&nbsp;[{2}{3}]\r\n", options.TakhreejLine == TakhreejLine.New ? "\r\n" : "", takhreejSura, takhreejVerseBegin, strVerseRange), options.TakhreejFontName, options.TakhreejFontSize, options.TakhreejColor, false, pageNum, lineNum, isUnicode, program);
            }
        }

        /// <summary>
        /// Appends text to the run list, merging it into the last run when type, font, size,
        /// colour, boldness, page and line all match. Consecutive words on one line in one style
        /// therefore form a single run, while a change of page or line always starts a new run.
        /// Empty text adds nothing.
        /// </summary>
        private void AddToExportList(List<ExportDTO> exports, ExportType type, string text, string fontName, int fontSize, System.Drawing.Color fontColor, bool isFontBold, int pageNum, int lineNum, bool isUnicode, ProgramType program)
        {
            if (text.Length == 0)
                return;
            if (exports.Count == 0)
            {
                ExportDTO op1 = new ExportDTO();
                op1.Type = type;
                op1.Text = text;
                op1.FontName = fontName;
                op1.Fontsize = fontSize;
                op1.FontColor = fontColor;
                op1.IsFontBold = isFontBold;
                op1.PageNum = pageNum;
                op1.LineNum = lineNum;
                exports.Add(op1);
            }
            else
            {
                ExportDTO op = exports[exports.Count - 1];
                if (op.Type == type && op.FontName == fontName && op.Fontsize == fontSize && op.FontColor == fontColor && op.IsFontBold == isFontBold && op.PageNum == pageNum && op.LineNum == lineNum)
                {
                    exports[exports.Count - 1].Text += text;
                }
                else
                {
                    ExportDTO op2 = new ExportDTO();
                    op2.Type = type;
                    op2.Text = text;
                    op2.FontName = fontName;
                    op2.Fontsize = fontSize;
                    op2.FontColor = fontColor;
                    op2.IsFontBold = isFontBold;
                    op2.PageNum = pageNum;
                    op2.LineNum = lineNum;
                    exports.Add(op2);
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// One styled run of text, built by GetQuranWords and consumed by the preview and the program
    /// factory.
    /// </summary>
    public class ExportDTO
    {
        public ExportType Type { get; set; }
        public string Text { get; set; }
        public string FontName { get; set; }
        public int Fontsize { get; set; }
        public System.Drawing.Color FontColor { get; set; }
        public bool IsFontBold { get; set; }
        public int PageNum { get; set; }
        public int LineNum { get; set; }
    }

    /// <summary>
    /// Row type of the Queries/Word result.
    /// </summary>
    public class WordDTO
    {
        public int ID { get; set; }
        public string FontName { get; set; }
        public string FontCode { get; set; }
    }

    /// <summary>
    /// Row type of the Queries/Export result. Type selects how GetQuranWords renders the word, and
    /// in non-Unicode mode FontCode is written as a numeric character reference.
    /// </summary>
    internal class WordFullDTO
    {
        public int ID { get; set; }
        public string SuraName { get; set; }
        public string Gozo { get; set; }
        public int Sura { get; set; }
        public int Verse { get; set; }
        public int WordNum { get; set; }
        public string FontName { get; set; }
        public int FontCode { get; set; }
        public int Type { get; set; }
        public string FontUniCode { get; set; }
        public int PageNo { get; set; }
        public int LineNo { get; set; }
    }

    /// <summary>
    /// Row type of the Queries/Swar result.
    /// </summary>
    public class SuraDTO
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string Place { get; set; }
        public int VerseCount { get; set; }
        public int PageNo { get; set; }
    }
}
