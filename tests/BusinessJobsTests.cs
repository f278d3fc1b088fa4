/*
 * Checks the business services against the shipped data files. The settings file is loaded once
 * and shared, and one database is built by Singleton.OpenDatabase in a fresh temporary folder and
 * shared by every test. Each test makes its own QeraatService or LanguagesService from the
 * matching settings node. The page-view jobs run through PageJobs inside a second AppDomain, which
 * hands back each failure as text. Option presets are read from a copy of the shipped file placed
 * in a fresh folder.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Xsl;
using Library.Common;
using Library.DAL;
using Library.LibraryBLL;
using Library.LibraryBLL.Base.ResultSet;
using Library.LibraryBLL.Services.Options;
using Library.LibraryBLL.Services.Programs;
using Library.LibraryBLL.Services.Qeraat;
using Microsoft.Win32;
using Xunit;

namespace Library.Tests
{
    /// <summary>
    /// The business jobs over the program's shipped data: Data/Settings.xml, a database made from
    /// Data/Mushaf.sql the way Singleton makes it, the readings' page transforms and the option
    /// presets. The services are made straight from the settings' nodes (Dimensions aside: WPF).
    /// </summary>
    public class BusinessJobsTests
    {
        /// <summary>
        /// The Data folder beside the test assembly, which holds Settings.xml, each reading's
        /// XslFile.xsl and the per-language options files.
        /// </summary>
        private static readonly string DataFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");

        /// <summary>
        /// Loaded on first use and then shared by Node and SharedDb; Lazy&lt;T&gt; in its default
        /// mode runs the loader once even when tests run in parallel.
        /// </summary>
        private static readonly Lazy<XmlDocument> SharedSettings = new Lazy<XmlDocument>(() =>
        {
            var settings = new XmlDocument();
            settings.Load(Path.Combine(DataFolder, "Settings.xml"));
            return settings;
        });

        // One database for the class: the jobs only read it.
        private static readonly Lazy<IDatabase> SharedDb = new Lazy<IDatabase>(() =>
        {
            // A new folder means the database file never exists yet, so OpenDatabase always builds
            // it from the script. Only the file name of the configured path is kept.
            string folder = NewFolder();
            XmlNode xn = SharedSettings.Value.SelectSingleNode("Settings/Database");
            // The script path is resolved against the base directory, as Singleton does, while the
            // database file goes into the temporary folder.
            return Singleton.OpenDatabase(Path.Combine(folder, Path.GetFileName(xn.Attributes["File"].Value)),
                                          Path.Combine(AppDomain.CurrentDomain.BaseDirectory, xn.Attributes["Script"].Value));
        });

        /// <summary>
        /// An XPath lookup on the shared settings; it returns null when there is no such node, and
        /// the callers that then read Attributes would throw.
        /// </summary>
        private static XmlNode Node(string path)
        {
            return SharedSettings.Value.SelectSingleNode(path);
        }

        private static string NewFolder()
        {
            // The Guid keeps the folders of different runs and presets apart, so no test finds
            // another one's files.
            string folder = Path.Combine(Path.GetTempPath(), "jobs-" + Guid.NewGuid());
            Directory.CreateDirectory(folder);
            return folder;
        }

        private static QeraatService NewQeraat()
        {
            // The third argument, which Singleton fills from Dimensions.Dimensions, is passed as
            // null here.
            return new QeraatService(SharedDb.Value, Node("Settings/Qeraat"), null);
        }

        /// <summary>
        /// The built-in preset (index 0) of a language's shipped options file, read from a copy.
        /// </summary>
        private static OptionsDTO ShippedPreset(string languageCode)
        {
            // Each call gets its own folder, so presets of different languages never share a copy.
            string folder = NewFolder();
            string file = Path.GetFileName(Node("Settings/Options").Attributes["File"].Value);
            // The options file name holds "param1" where the language code goes; the file is
            // copied under its name with the code filled in.
            File.Copy(Path.Combine(DataFolder, file.Replace("param1", languageCode)), Path.Combine(folder, file.Replace("param1", languageCode)));
            // The service gets the path with "param1" still in it, together with the code, in the
            // same way Singleton passes them.
            var options = new OptionsService(Path.Combine(folder, file), languageCode);
            return options[0];
        }

        /// <summary>
        /// The class attribute of the span of a word in the page's HTML, or null when it is not there.
        /// </summary>
        private static string WordClass(string html, int wordId)
        {
            // Matches only the opening tag of the span whose id is exactly WordId_<id>: the
            // closing quote after the number stops WordId_20 from matching WordId_201, and [^>]*
            // keeps the match inside one tag.
            Match m = Regex.Match(html, "<span[^>]*id=\"WordId_" + wordId + "\"[^>]*>");
            if (!m.Success) return null;
            // Returns "" when the tag has no class attribute, because the group of a failed match
            // is empty.
            return Regex.Match(m.Value, "class=\"([^\"]*)\"").Groups[1].Value;
        }

        // ---------------------------------------------------------------- languages

        [Fact]
        public void Languages_ListAndTheCurrentLanguageKeptInTheRegistry()
        {
            // CreateSubKey opens the key, or creates it, with write access under the real current
            // user, so the test changes that user's setting while it runs.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\MushafPublisherWpf"))
            {
                try
                {
                    // Passing false makes DeleteValue quiet when the value is already missing.
                    // With no kept value the service falls back to language 1.
                    key.DeleteValue("LanguageId", false);
                    var languages = new LanguagesService(SharedDb.Value, Node("Settings/Languages"));
                    Assert.Equal(1, languages.LangugaeId);
                    Assert.True(languages.IsLanguageRightToLeft);
                    Assert.Equal("ar", languages.LangugaeCode);
                    Assert.Equal(new[] { "العربية", "English" }, languages.LoadLanguagesAll().ToList().Select(l => l.Name));

                    // An int is written as a DWORD, which the service reads back as id 2.
                    key.SetValue("LanguageId", 2);
                    languages = new LanguagesService(SharedDb.Value, Node("Settings/Languages"));
                    Assert.Equal(2, languages.LangugaeId);
                    Assert.False(languages.IsLanguageRightToLeft);
                    Assert.Equal("en", languages.LangugaeCode);

                    // A kept id that is no language: the flags have nothing to read.
                    key.SetValue("LanguageId", 9);
                    // Construction succeeds with an unknown id; the lookup only fails when a flag
                    // is read.
                    languages = new LanguagesService(SharedDb.Value, Node("Settings/Languages"));
                    Assert.Throws<KeyNotFoundException>(() => languages.IsLanguageRightToLeft);
                }
                finally
                {
                    // Removes the value in every case, so the id 9 set above does not stay behind
                    // for the program or for later runs.
                    key.DeleteValue("LanguageId", false);
                }
            }
        }

        /// <summary>
        /// Every label name the main window and the messages use must appear in both language 1 and
        /// language 2.
        /// </summary>
        [Fact]
        public void Languages_EveryLabelTheProgramAsksForHasAValueInBothLanguages()
        {
            string[] names =
            {
                "MainWindow_Title", "gbDisplayOptions_Header", "lblQeraat_Content", "lblSura_Content", "lblVerse_Content",
                "tiExport_Header", "gbExportScope_Header", "lblSuraFrom_Content", "lblVerseFrom_Content", "btnUpdateVerseFrom_Tooltip",
                "lblSuraTo_Content", "lblVerseTo_Content", "btnUpdateVerseTo_Tooltip", "lblWordFrom_Content", "lblWordTo_Content",
                "lblProgram_Content", "tbProgramHelp_Text", "hlProgramHelp_Inlines", "btnExport_Content", "btnExportSelected_Content",
                "gbOptions_Header", "lblQuranText_Content", "rbQuranFontNormal_Content", "rbQuranFontUnicode_Content",
                "lblQuranFontSize_Content", "lblQuranBold_Content", "lblQuranColor_Content", "lblQuranSpaces_Content",
                "lblQuranWaqfColor_Content", "lblQuranPrackets_Content", "lblQuranHezbSagdaColor_Content", "lblOptionsStart_Content",
                "lblBeforeTakhreejKal_Content", "lblBeforeTakhreejBasmala_Content", "lblBeforeTakhreejEstyaza_Content",
                "lblOptionsEnd_Content", "rbTakhreejLineNone_Content", "rbTakhreejLineSame_Content", "rbTakhreejLineNew_Content",
                "lblTakhreejFontName_Content", "lblTakhreejFontSize_Content", "lblTakhreejColor_Content", "lblOptionsSave_Content",
                "lblOptionsName_Content", "btnOptionsSave_Content", "btnOptionsNew_Content", "btnOptionsDelete_Content",
                "tiSearch_Header", "gbSearch_Header", "lblSearchText_Content", "gbSearchResult_Header", "lblResultDescription_Content",
                "tiAdvancedSearch_Header", "gbAdvancedSearch_Header", "lblAdvancedSearchText_Content", "btnAdvancedSearch_Content",
                "lblSearchType_Content", "rbSearchTypeExact_Content", "rbSearchTypeStem_Content", "rbSearchTypeRoot_Content",
                "lblSearchOrder_Content", "rbSearchWordsAll_Content", "rbSearchWordsAny_Content", "lblMissSpell_Content",
                "rbSearchOrderOrdered_Content", "rbSearchOrderSemiordered_Content", "rbSearchOrderDisordered_Content",
                "gbAdvancedSearchResult_Header", "lblAdvancedResultDescription_Content", "btnInformation_Content", "btnHelp_Content",
                "btnExit_Content", "Msg_NoSearchResult", "Msg_SearchResultCount", "Msg_Illustrator1", "Msg_Illustrator2",
                "Msg_Indesign1", "Msg_Indesign2", "Msg_ExportFailed",
            };
            // The Items query LoadLanguage runs (LoadLanguage itself reaches Singleton.Qeraat: WPF).
            string query = Node("Settings/Languages/Items").Attributes["Query"].Value;
            foreach (int languageId in new[] { 1, 2 })
            {
                // The query's "param1" is replaced by the language id, the same substitution
                // LoadLanguage makes.
                var items = new ResultSetList<LanguageItemDTO>(SharedDb.Value.LoadTable(query.Replace("param1", languageId.ToString()), false)).ToList();
                // Except leaves the names that the language lacks, and Assert.Empty then lists
                // them in its failure message.
                Assert.Empty(names.Except(items.Select(i => i.RefName)));
                // Only the Msg_ items must have text; other labels may be empty.
                Assert.All(items.Where(i => i.RefName.StartsWith("Msg_")), i => Assert.NotEqual("", i.Value));
            }
        }

        // ---------------------------------------------------------------- readings

        [Fact]
        public void Readings_OfALanguage_SurasOfAReading_WordsOfAVerse()
        {
            QeraatService qeraat = NewQeraat();

            // The argument is the language id: 2 gives the English names, while the ids stay 1 for
            // the first reading and 2 for the second.
            Assert.Equal(new[] { "Hafs from Asim", "Warsh from Nafi" }, qeraat.LoadQeraatAll(2).ToList().Select(q => q.Name));
            Assert.Equal(new[] { 1, 2 }, qeraat.LoadQeraatAll(1).ToList().Select(q => q.ID));

            // Every sura, in order (the window indexes the list by sura number - 1), named in the language.
            IList<SuraDTO> hafs = qeraat.LoadSwarByQera(1, 1).ToList();
            // LoadSwarByQera takes the reading id and then the language id, so hafs[111] is sura
            // 112.
            Assert.Equal(Enumerable.Range(1, 114), hafs.Select(s => s.ID));
            Assert.Equal("الإخلاص", hafs[111].Name);
            Assert.Equal(604, hafs[111].PageNo);
            Assert.Equal("Al-Ikhlas", qeraat.LoadSwarByQera(1, 2)[111].Name);
            // Warsh counts al-Baqarah's first verses otherwise (alif lam mim is no verse of its own).
            Assert.Equal(5, hafs[1].VerseCount);
            // The same sura has a different verse count in each reading, so the counts come from
            // the chosen reading.
            Assert.Equal(4, qeraat.LoadSwarByQera(2, 1)[1].VerseCount);

            // The arguments are reading, sura and verse. FontCode holds HTML entities, so it is
            // decoded before the comparison.
            IList<WordDTO> words = qeraat.LoadWords(1, 112, 1).ToList();
            Assert.Equal(new[] { "قُلْ", "هُوَ", "ٱللَّهُ", "أَحَدٌ", "\u06DD\u0661" }, words.Select(w => WebUtility.HtmlDecode(w.FontCode)));
            Assert.All(words, w => Assert.Equal("Traditional Arabic", w.FontName));
            // Word ids run on across verses; in the first reading, verse 112:1 holds ids 201 to
            // 205, its end mark included.
            Assert.Equal(Enumerable.Range(201, 5), words.Select(w => w.ID));

            // A verse the reading has not, and a reading there is not.
            Assert.Equal(0, qeraat.LoadWords(1, 112, 5).RowsCount);
            // An unknown reading id throws KeyNotFoundException instead.
            Assert.Throws<KeyNotFoundException>(() => qeraat.LoadSwarByQera(3, 1));
        }

        // ---------------------------------------------------------------- page view

        // DocumentQuran finds the page transform at BaseDirectory + DisplayImagesPath + file name.
        // The program's own domain has a base directory ending with a separator; the domain the
        // test runner makes on Mono has none. So the page jobs run in a domain set up like the
        // program's, over the same output folder.
        private static readonly Lazy<PageJobs> Pages = new Lazy<PageJobs>(() =>
        {
            // TrimEnd followed by one appended separator makes "/bin" and "/bin/" both "/bin/";
            // the configuration file is carried over so the new domain binds assemblies as this
            // one does.
            var setup = new AppDomainSetup
            {
                ApplicationBase = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\') + Path.DirectorySeparatorChar,
                ConfigurationFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile,
            };
            // The domain is created once, through Lazy, and serves every job.
            AppDomain domain = AppDomain.CreateDomain("MushafPublisher", null, setup);
            // PageJobs derives from MarshalByRefObject, so this returns a proxy and each Run call
            // executes inside the other domain.
            return (PageJobs)domain.CreateInstanceAndUnwrap(typeof(PageJobs).Assembly.FullName, typeof(PageJobs).FullName);
        });

        /// <summary>
        /// Each value must be the exact name of a private static method of PageJobs, which Run
        /// finds by reflection.
        /// </summary>
        [Theory]
        [InlineData("Document_LoadByPage_GivesThePageHtmlWithItsWordsAndMarks")]
        [InlineData("Document_NextAndPreviousPage_StopAtTheLastAndFirstPage")]
        [InlineData("Document_LoadBySuraAya_AndByWord_ShowThePageOfTheVerseOrWord")]
        [InlineData("Document_GetByWord_FindsTheWordWithoutMovingThePage")]
        [InlineData("Document_AMissingPage_ReturnsFalseAndKeepsTheCurrentPage")]
        public void Document_PageJobs(string job)
        {
            // Run returns null on success; anything else is the job's failure text, which
            // Assert.Null then shows.
            Assert.Null(Pages.Value.Run(job));
        }

        /// <summary>
        /// The page jobs, run in the program-like domain; Run gives null when the job passes, else
        /// the failure as text (the assertion exceptions do not cross domains).
        /// </summary>
        public class PageJobs : MarshalByRefObject
        {
            public string Run(string job)
            {
                try
                {
                    // A name with no such method makes GetMethod return null, and the
                    // NullReferenceException that follows is not caught here.
                    typeof(PageJobs).GetMethod(job, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, null);
                    return null;
                }
                catch (System.Reflection.TargetInvocationException e)
                {
                    // Invoke wraps whatever the job throws in TargetInvocationException; the inner
                    // exception's ToString carries its type, message and stack.
                    return e.InnerException.ToString();
                }
            }

            private static void Document_LoadByPage_GivesThePageHtmlWithItsWordsAndMarks()
            {
                // Static fields belong to each domain, so this call builds a second shared
                // database in its own temporary folder.
                var doc = NewQeraat().Document;

                // LoadByPage takes the reading and the page number and sets Current to the page's
                // first verse and word: 604 starts at 112:1, word 201.
                Assert.True(doc.LoadByPage(1, 604));
                Assert.Equal(604, doc.Current.PageNum);
                Assert.Equal(112, doc.Current.SuraId);
                Assert.Equal(1, doc.Current.AyaNum);
                Assert.Equal(201, doc.Current.WordId);

                string html = doc.Current.Content;
                // Every row of the page (112, 113 and 114: ids 201..273) is a span, in order.
                List<int> ids = Regex.Matches(html, "id=\"WordId_(\\d+)\"").Cast<Match>().Select(m => int.Parse(m.Groups[1].Value)).ToList();
                // 73 spans, ids 201 to 273, with none missing and none out of order.
                Assert.Equal(Enumerable.Range(201, 73), ids);
                Assert.Contains("قُلْ", html);
                Assert.Contains("font-family:'Traditional Arabic'", html);
                Assert.Contains("dir=\"rtl\"", html);
                // The verse shown and its first word are marked; the next verse is not.
                Assert.Contains("HitAya", WordClass(html, 203));
                Assert.Contains("HitWord", WordClass(html, 201));
                Assert.DoesNotContain("HitWord", WordClass(html, 203));
                // Verse 1 is words 201 to 205, so 206 opens verse 2 and is not marked.
                Assert.DoesNotContain("HitAya", WordClass(html, 206));

                // The export range is marked once the content is made again.
                doc.Current.ScopeBeginWordId = 214;
                doc.Current.ScopeEndWordId = 225;
                // The scope ids take effect only when UpdateContent rebuilds Content. Word 220
                // lies inside 214 to 225, and 226 lies just past the end.
                doc.UpdateContent();
                Assert.Contains("HitScope", WordClass(doc.Current.Content, 220));
                Assert.DoesNotContain("HitScope", WordClass(doc.Current.Content, 226));
            }

            private static void Document_NextAndPreviousPage_StopAtTheLastAndFirstPage()
            {
                var doc = NewQeraat().Document;

                Assert.True(doc.LoadByPage(1, 604));
                Assert.False(doc.Current.HasNext);
                Assert.True(doc.Current.HasPrevious);
                // At the last page LoadNextPage returns false and leaves Current on 604.
                Assert.False(doc.LoadNextPage());
                Assert.Equal(604, doc.Current.PageNum);

                Assert.True(doc.LoadPreviousPage());
                Assert.Equal(603, doc.Current.PageNum);
                Assert.Equal(111, doc.Current.SuraId);
                Assert.Contains("id=\"WordId_", doc.Current.Content);

                // Page 2 moves back to page 1, where both HasPrevious and LoadPreviousPage report
                // false.
                Assert.True(doc.LoadByPage(1, 2));
                Assert.True(doc.LoadPreviousPage());
                Assert.Equal(1, doc.Current.PageNum);
                Assert.False(doc.Current.HasPrevious);
                Assert.False(doc.LoadPreviousPage());
                Assert.Equal(1, doc.Current.PageNum);
                Assert.True(doc.LoadNextPage());
                Assert.Equal(2, doc.Current.PageNum);
            }

            private static void Document_LoadBySuraAya_AndByWord_ShowThePageOfTheVerseOrWord()
            {
                var doc = NewQeraat().Document;

                // Warsh: al-Baqarah 3 is on page 2; its words are marked.
                Assert.True(doc.LoadBySuraAya(2, 2, 3));
                Assert.Equal(2, doc.Current.QeraId);
                Assert.Equal(2, doc.Current.PageNum);
                Assert.Equal(3, doc.Current.AyaNum);
                Assert.Contains("HitAya", WordClass(doc.Current.Content, doc.Current.WordId));
                Assert.Contains("يُومِنُونَ", doc.Current.Content);

                // LoadByWord switches the reading as well: word 216 of the first reading is verse
                // 112:4 on page 604.
                Assert.True(doc.LoadByWord(1, 216));
                Assert.Equal(1, doc.Current.QeraId);
                Assert.Equal(604, doc.Current.PageNum);
                Assert.Equal(112, doc.Current.SuraId);
                Assert.Equal(4, doc.Current.AyaNum);
                Assert.Equal(216, doc.Current.WordId);
                Assert.Contains("HitWord", WordClass(doc.Current.Content, 216));
                Assert.DoesNotContain("HitWord", WordClass(doc.Current.Content, 215));

                // Neither a verse nor a word the reading has.
                Assert.False(doc.LoadBySuraAya(1, 2, 6));
                Assert.False(doc.LoadByWord(1, 99999));
                Assert.Equal(216, doc.Current.WordId);
            }

            private static void Document_GetByWord_FindsTheWordWithoutMovingThePage()
            {
                var doc = NewQeraat().Document;
                Assert.True(doc.LoadByPage(1, 1));

                // GetByWord only looks the word up; Current stays on page 1. Word 225 is 113:2 on
                // page 604.
                var info = doc.GetByWord(1, 225);
                Assert.Equal(1, info.QeraId);
                Assert.Equal(604, info.PageNum);
                Assert.Equal(113, info.SuraId);
                Assert.Equal(2, info.AyaNum);
                Assert.Equal(225, info.WordId);
                Assert.Equal(1, doc.Current.PageNum);

                // An unknown word gives null rather than an exception.
                Assert.Null(doc.GetByWord(1, 99999));
            }

            private static void Document_AMissingPage_ReturnsFalseAndKeepsTheCurrentPage()
            {
                var doc = NewQeraat().Document;
                Assert.True(doc.LoadByPage(1, 603));
                string content = doc.Current.Content;

                // Page 300 has no rows in this data, so the load fails and keeps the earlier page.
                Assert.False(doc.LoadByPage(1, 300));
                Assert.Equal(603, doc.Current.PageNum);
                Assert.Equal(111, doc.Current.SuraId);
                // Assert.Same checks that the very same string instance is kept, not a rebuilt
                // copy.
                Assert.Same(content, doc.Current.Content);
            }
        }

        [Fact]
        public void Document_CheckPage_AcceptsOnlyPageNumbers()
        {
            var doc = NewQeraat().Document;
            int page;
            // Only whole numbers from 1 to 604 pass: 605 lies past the last page, 0 comes before
            // the first, and text does not parse.
            Assert.False(doc.CheckPage("605"));
            Assert.False(doc.CheckPage("0"));
            Assert.False(doc.CheckPage("abc"));
            // The out overload also hands back the parsed page number.
            Assert.True(doc.CheckPage("1", out page));
            Assert.Equal(1, page);
            Assert.True(doc.CheckPage("604"));
        }

        [Fact]
        public void PageTransforms_MarkSearchAndAdvancedSearchHighlights()
        {
            // A hand-built page with three words: one with Highlight, one with AdvancedHighlight
            // and one with neither. The utf-16 declaration is accepted because ConvertXmlToHtml
            // reads from a string.
            string xml = "<?xml version='1.0' encoding='utf-16'?><DocRoot><Page Number='7' SuraName='الإخلاص' Part='30' Path='x'>"
                       + "<Line Number='1' Type='1'>"
                       + "<Word WordID='1' FontCode='قُلْ' FontFamily='Traditional Arabic' Type='1' Highlight='True' />"
                       + "<Word WordID='2' FontCode='هُوَ' FontFamily='Traditional Arabic' Type='1' AdvancedHighlight='True' />"
                       + "<Word WordID='3' FontCode='&#1649;للَّهُ' FontFamily='Traditional Arabic' Type='1' />"
                       + "</Line></Page></DocRoot>";
            foreach (string reading in new[] { "Hafs", "Warsh" })
            {
                var xsl = new XslCompiledTransform();
                // XsltSettings(true, true) enables document() and embedded script in the
                // transform; the null resolver resolves no external resources.
                xsl.Load(Path.Combine(DataFolder, reading, "XslFile.xsl"), new XsltSettings(true, true), null);
                string html = HelperMethods.ConvertXmlToHtml(xml, xsl);

                Assert.Contains("Highlight", WordClass(html, 1));
                // "Highlight" is part of "AdvancedHighlight", so each word is checked both ways to
                // tell the two classes apart.
                Assert.DoesNotContain("AdvancedHighlight", WordClass(html, 1));
                Assert.Contains("AdvancedHighlight", WordClass(html, 2));
                Assert.DoesNotContain("Highlight", WordClass(html, 3));
                // The entity in the source comes out as the character U+0671 itself.
                Assert.Contains("\u0671للَّهُ", html);
                Assert.Contains(".AdvancedHighlight {", html);
            }
        }

        // ---------------------------------------------------------------- search

        [Fact]
        public void Search_Filter_FindsVersesWhateverTheSpelling_AndMapsThemToTheOtherReading()
        {
            // Filter replaces the search's rows with the verses that match; RowsCount and the
            // indexer read them.
            var search = NewQeraat().Search;

            // Alef without hamza.
            search.Filter("قل اعوذ برب الفلق");
            // Typed without hamza, the text still finds 113:1 through the normalised column.
            Assert.Equal(1, search.RowsCount);
            Assert.Equal(113, search[0].SuraId);
            Assert.Equal(1, search[0].AyaNum);
            Assert.Equal("الفلق", search[0].SuraName);

            // Haa for taa marbuta, without diacritics.
            search.Filter("من الجنه والناس");
            Assert.Equal(new[] { "114:6" }, search.ToList().Select(r => r.SuraId + ":" + r.AyaNum));

            // One word can match several verses, which come back in order.
            search.Filter("يؤمنون");
            Assert.Equal(new[] { "2:3", "2:4" }, search.ToList().Select(r => r.SuraId + ":" + r.AyaNum));

            search.Filter("لا يوجد في الآيات");
            Assert.Equal(0, search.RowsCount);

            // A quote, a wildcard or a bracket in the text matches only itself.
            search.Filter("الفلق'");
            Assert.Equal(0, search.RowsCount);
            search.Filter("قل*الفلق");
            Assert.Equal(0, search.RowsCount);
            search.Filter("[ق]ل اعوذ");
            Assert.Equal(0, search.RowsCount);

            // Hafs al-Baqarah 3 is Warsh al-Baqarah 2; Hafs al-Fatihah 1 (the basmala) maps to Warsh's first verse.
            search.Filter("يؤمنون بالغيب");
            // GetQeraMap takes a row and a target reading and returns the matching verse in that
            // reading, with its text.
            var warsh = search.GetQeraMap(search[0], 2);
            Assert.Equal(2, warsh.QeraId);
            Assert.Equal(2, warsh.SuraId);
            Assert.Equal(2, warsh.AyaNum);
            Assert.Contains("يُومِنُونَ", warsh.Aya);

            search.Filter("بسم الله");
            warsh = search.GetQeraMap(search[0], 2);
            Assert.Equal(1, warsh.SuraId);
            Assert.Equal(1, warsh.AyaNum);

            // The mapping is not symmetric: Warsh 1:1 maps back to verse 1:2 of the first reading,
            // not to 1:1.
            var back = search.GetQeraMap(warsh, 1);
            Assert.Equal(1, back.QeraId);
            Assert.Equal(2, back.AyaNum);
        }

        // ---------------------------------------------------------------- preview

        [Fact]
        public void Preview_CarriesTheOptionsFontSizeColourAndBrackets()
        {
            QeraatService qeraat = NewQeraat();

            // The shipped preset: Unicode text in the reading's Unicode font, size 22, black, no brackets.
            OptionsDTO options = ShippedPreset("ar");
            // GetQeraPreview takes the reading and the options and returns HTML in the format of
            // the export spans.
            string html = qeraat.GetQeraPreview(1, options);
            Assert.Contains("font-size:22pt; font-family:'Arabic Typesetting'; color:#000000;", html);
            Assert.Contains("قُلْ", html);
            Assert.DoesNotContain("&#6486", html);
            // The preview drops the introduction and the citation.
            Assert.False(options.IsBeforeTakhreejBasmala);
            Assert.DoesNotContain("[1-4]", html);

            // Choosing a bracket style adds the brackets as numeric entities around the text.
            options.QuranPracket = Prackets.Pracket1;
            html = qeraat.GetQeraPreview(1, options);
            Assert.Contains("&#64863;", html); // opening bracket 0xFD5F
            Assert.Contains("&#64862;", html); // closing bracket 0xFD5E

            // The mushaf font: the words' own font and glyph codes, the chosen size, colour and brackets.
            options.QuranFont = QuranFont.Normal;
            options.QuranFontSize = 30;
            options.IsQuranBold = true;
            options.QuranColor = Color.FromArgb(0x12, 0x34, 0x56);
            options.QuranPracket = Prackets.Pracket2;
            // With the Normal font the preview uses the words' own font and glyph codes in place
            // of the Unicode text.
            html = qeraat.GetQeraPreview(2, options);
            Assert.Contains("font-size:30pt; font-family:'Traditional Arabic'; color:#123456; font-weight:bold;", html);
            Assert.Contains("&#" + (0xE000 + 101) + ";", html); // Warsh's first preview word
            // With Pracket2 the brackets are written as these two computed entities instead of the
            // ones used with the Unicode font.
            Assert.Contains("&#" + (2 + 1 + 0xF8DF) + ";", html);
            Assert.Contains("&#" + (2 + 1 + 0xF8E0) + ";", html);
            Assert.DoesNotContain("قُلْ", html);

            // An unknown reading throws, just as LoadSwarByQera does.
            Assert.Throws<KeyNotFoundException>(() => qeraat.GetQeraPreview(3, options));
        }

        // ---------------------------------------------------------------- export

        [Fact]
        public void Export_ToMsWord_OverASuraChange_HoldsBothSurasTheirBasmalaAndCitations()
        {
            // The English preset puts the basmala before each sura and keeps the citation on the
            // same line.
            OptionsDTO options = ShippedPreset("en");
            Assert.True(options.IsBeforeTakhreejBasmala);
            Assert.Equal(TakhreejLine.Same, options.TakhreejLine);

            // From al-Ikhlas 4 (word 214) to al-Falaq 2 (word 225).
            Program program = NewQeraat().CreateProgram(ProgramType.MsWord, 1, 214, 225, options);
            Assert.IsType<ProgramMsWord>(program);
            string html = program.GetHtml();

            const string basmala = "بِس&#1761;مِ &#1649;للَّهِ &#1649;لرَّح&#1761;مَ&#1648;نِ &#1649;لرَّحِيمِ";
            int first = html.IndexOf(basmala);
            int ikhlas = html.IndexOf("كُفُوًا");
            int ikhlasCitation = html.IndexOf("الإخلاص&nbsp;[4]");
            int second = html.IndexOf(basmala, first + 1);
            int falaq = html.IndexOf("أَعُوذُ");
            int falaqCitation = html.IndexOf("الفلق&nbsp;[1، 2]");
            // The message lists the six positions, so a failure shows which part is missing (-1)
            // or out of order.
            Assert.True(first >= 0 && ikhlas > first && ikhlasCitation > ikhlas && second > ikhlasCitation && falaq > second && falaqCitation > falaq,
                        string.Join(", ", first, ikhlas, ikhlasCitation, second, falaq, falaqCitation));
            // One basmala per sura, so no third one appears.
            Assert.Equal(-1, html.IndexOf(basmala, second + 1));
            // The citation in its own font and size; the words in the reading's Unicode font.
            Assert.Contains("font-size:16pt; font-family:'Traditional Arabic'; color:#000000;\">الإخلاص&nbsp;[4]", html);
            Assert.Contains("font-family:'Arabic Typesetting'", html);
            Assert.Contains("<br/>", html);

            // Nothing in the range: no runs at all.
            Assert.DoesNotContain("<span", NewQeraat().CreateProgram(ProgramType.MsWord, 1, 5000, 6000, options).GetHtml());
        }

        [Fact]
        public void Export_MarksTakeTheirColours()
        {
            OptionsDTO options = ShippedPreset("en");
            // Distinct colours let each mark be counted by its colour, which GetHtml writes as
            // lowercase hex: 0xAA, 0x00, 0x01 becomes "color:#aa0001;".
            options.QuranWaqfColor = Color.FromArgb(0xAA, 0x00, 0x01);
            options.QuranHezbSagdaColor = Color.FromArgb(0x00, 0xBB, 0x02);
            QeraatService qeraat = NewQeraat();

            // al-Baqarah 2 has two waqf marks; al-Alaq 19 ends with the sajda mark.
            var words = qeraat.LoadWords(1, 2, 2).ToList();
            // The scope runs from the verse's first word to its last.
            string html = qeraat.CreateProgram(ProgramType.MsWord, 1, words.First().ID, words.Last().ID, options).GetHtml();
            // Exactly two runs in the waqf colour, each starting with that mark.
            Assert.Equal(2, Regex.Matches(html, "color:#aa0001;\">\u06DB").Count);

            words = qeraat.LoadWords(1, 96, 19).ToList();
            html = qeraat.CreateProgram(ProgramType.MsWord, 1, words.First().ID, words.Last().ID, options).GetHtml();
            // The sajda mark takes the colour set in QuranHezbSagdaColor.
            Assert.Contains("color:#00bb02;\">\u06E9", html);
        }
    }
}
