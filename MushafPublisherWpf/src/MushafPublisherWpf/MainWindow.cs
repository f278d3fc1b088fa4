/*
 * Implements the main window of a WPF app that shows a Quran page for a chosen qera in a web
 * browser control and lets the user pick an export range, display options, searches and language.
 * Navigation requests go through the shared DocumentQuran, and SynchronizeToDocument copies its
 * current position back into the combos and page box before rendering its HTML. Combo handlers
 * call each other directly in a fixed cascade (qera, sura, verse, word), and the
 * _isServicesEnabled flag stops that cascade while code sets selections itself. Window_Loaded must
 * run first, since it fills the lists and only then turns on the options preview.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Library.LibraryBLL.Base.Documents;
using Library.LibraryBLL.Base.Search;
using Library.LibraryBLL.Base.ResultSet;
using Library.LibraryBLL.Services.Options;
using Library.LibraryBLL.Services.Programs;
using Library.LibraryBLL.Services.Qeraat;
using Microsoft.CSharp.RuntimeBinder;
using mshtml;
using Library.Forms;

namespace MushafPublisherWpf
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Suras of the currently selected qera, reloaded on each qera or language change;
        /// FillVerse and cmbSuraFrom_SelectionChanged read it by sura id minus one, so sura id n is
        /// expected at index n-1.
        /// </summary>
        private ResultSetList<SuraDTO> _swar;
        /// <summary>
        /// Shared document taken from the library singleton; it holds the current qera, sura,
        /// verse, page, paging flags, the rendered HTML and the active search state.
        /// </summary>
        private DocumentQuran _doc;

        /// <summary>
        /// While false, the selection handlers that check it return at once, so code that sets
        /// combo selections in bulk does not start page loads or word reloads; every method that
        /// clears it sets it back to true before returning.
        /// </summary>
        private bool _isServicesEnabled;
        /// <summary>
        /// Stays false until Window_Loaded has filled every options control, so option events
        /// raised during startup do not build a preview from half-set controls.
        /// </summary>
        private bool _isPreviewEnabled;

        /// <summary>
        /// One keyboard form is created for the window's whole life and is reopened by
        /// btnKeyboard_Click rather than recreated.
        /// </summary>
        private KeyboardForm _keyboardForm;
        /// <summary>
        /// Last advanced search result, kept so that a later language change can translate it and
        /// list it again.
        /// </summary>
        private SearchQuranAdvanced _searchResult;

        public MainWindow()
        {
            InitializeComponent();

            // Handlers may react to selections from the start, while the preview waits for
            // Window_Loaded.
            _isServicesEnabled = true;
            _isPreviewEnabled = false;
            // The same document object is later reached through the singleton again by the search
            // result handlers, so both paths see one state.
            _doc = Library.LibraryBLL.Singleton.Instance.Qeraat.Document;

            _keyboardForm = new KeyboardForm();
        }

        public QuranFont SelectedQuranFont
        {
            // Only two fonts are told apart: any state other than the Normal button being checked
            // reads as Unicode.
            get { return rbQuranFontNormal.IsChecked.Value ? QuranFont.Normal : QuranFont.Unicode; }
            set
            {
                if (value == QuranFont.Normal)
                    rbQuranFontNormal.IsChecked = true;
                else
                    rbQuranFontUnicode.IsChecked = true;
            }
        }
        public TakhreejLine SelectedTakhreejLine
        {
            get {
                // Buttons are checked in order None, Same, then anything else is New, so with none
                // of the three checked the result is New.
                if (rbTakhreejLineNone.IsChecked.Value)
                    return TakhreejLine.None;
                else if (rbTakhreejLineSame.IsChecked.Value)
                    return TakhreejLine.Same;
                else
                    return TakhreejLine.New;
            }
            set {
                // Values other than None and Same select the new-sheet button.
                if (value == TakhreejLine.None)
                    rbTakhreejLineNone.IsChecked = true;
                else if (value == TakhreejLine.Same)
                    rbTakhreejLineSame.IsChecked = true;
                else
                    rbTakhreejLineNew.IsChecked = true;
            }
        }

        /// <summary>
        /// Reads the HTML of the browser's current selection and pulls out every numeric id from
        /// markers of the form WordId_&lt;digits&gt;, in document order; for a selection whose HTML
        /// holds WordId_12 and WordId_13 the result is "12", "13". Callers take the first id as a
        /// range start and the last as a range end.
        /// </summary>
        private List<string> GetWebbrowserSelectedWordIds()
        {
            var document = wbMainWindow.Document as HTMLDocument;
            if (document != null)
            {
                var sel = document.selection;
                if (sel != null)
                {
                    var range = sel.createRange();
                    if (range != null)
                    {
                        // The range is read through dynamic so HtmlText is bound at run time,
                        // which needs the Microsoft.CSharp runtime binder.
                        dynamic selRange = range;

                        if (selRange != null)
                        {
                            var ranges = selRange.HtmlText;

                            if (ranges != null && !string.IsNullOrEmpty(ranges))
                            {
                                // Group 1 is the named WordId group, because the only unnamed
                                // group is the whole match at index 0; matches are returned as
                                // strings and callers parse them with int.Parse.
                                var regex = new Regex("WordId_(?<WordId>\\d+)");
                                return (regex.Matches((string)ranges)).Cast<Match>()
                                            .Select(m => m.Groups[1].Value)
                                            .ToList();
                            }
                        }
                    }
                }
            }
            // Null means no document, no selection, no range or empty selection HTML; every caller
            // treats null and an empty list alike and returns without changes.
            return null;
        }
        /// <summary>
        /// Fills a verse combo with plain integers 1 to VerseCount of the given sura and returns
        /// that count; for a sura with 7 verses the items are 1..7, so an item's value equals its
        /// position plus one and Items.Count equals the last verse number, which SynchronizeToVerse
        /// relies on.
        /// </summary>
        private int FillVerse(ComboBox verseControl, int suraId)
        {
            var sura = _swar[suraId - 1];
            verseControl.Items.Clear();
            for (int i = 1; i <= sura.VerseCount; i++)
                verseControl.Items.Add(i);

            return sura.VerseCount;
        }
        /// <summary>
        /// Loads the words of one verse in one qera into a word combo as ComboBoxItems whose Tag
        /// holds the word id, and returns how many were added; cmbVerseTo_SelectionChanged uses
        /// that count minus one to select the last word.
        /// </summary>
        private int FillWord(ComboBox wordControl, int qeraId, int suraId, int verseNum)
        {
            wordControl.Items.Clear();
            var words = Library.LibraryBLL.Singleton.Instance.Qeraat.LoadWords(qeraId, suraId, verseNum);
            // When the first word carries no font name the list stays empty and 0 is returned, so
            // callers that subtract one end up with SelectedIndex -1, meaning no word selected.
            if (words[0].FontName == null || words[0].FontName.Length == 0)
                return 0;
            // Single needs exactly one installed font family whose Source equals the name,
            // otherwise it throws; all words of the verse are drawn with the first word's font.
            wordControl.FontFamily = Fonts.SystemFontFamilies.Single(m => m.Source == words[0].FontName);

            for (int index = 0; index < words.RowsCount; index++)
            {
                var word = words[index];
                var item = new ComboBoxItem();
                // FontCode holds HTML-encoded text, so entities are turned into the characters the
                // glyph font draws.
                item.Content = System.Net.WebUtility.HtmlDecode(word.FontCode);
                // The word id in Tag is what the export and the from/to range checks compare, not
                // the displayed glyph.
                item.Tag = word.ID;
                item.FontSize = 22;
                wordControl.Items.Add(item);
            }
            return words.RowsCount;
        }

        /// <summary>
        /// Builds an OptionsDTO from the current state of every options control; it is used for the
        /// preview, for export and for saving presets.
        /// </summary>
        private OptionsDTO GetOptions()
        {
            var options = new OptionsDTO();
            options.QuranFont = SelectedQuranFont;
            // Font sizes come from the text of the selected ComboBoxItem, so each size combo must
            // have a selected item whose content parses as an integer.
            options.QuranFontSize = int.Parse(((ComboBoxItem)cmbQuranFontSize.SelectedItem).Content.ToString());
            options.IsQuranBold = chkQuranBold.IsChecked.Value;
            // Color pickers are read with .Value, which throws when a picker holds no color, so
            // every picker must have a selection first.
            options.QuranColor = Library.Common.Helper.GetColor(cpQuranColor.SelectedColor.Value);
            options.QuranSpace = (int)sQuranSpaces.Value;
            options.QuranWaqfColor = Library.Common.Helper.GetColor(cpQuranWaqfColor.SelectedColor.Value);
            options.QuranPracket = (Prackets)cmbQuranPrackets.SelectedValue;
            options.QuranHezbSagdaColor = Library.Common.Helper.GetColor(cpQuranHezbSagdaColor.SelectedColor.Value);

            options.IsBeforeTakhreejKal = chkBeforeTakhreejKal.IsChecked.Value;
            options.IsBeforeTakhreejBasmala = chkBeforeTakhreejBasmala.IsChecked.Value;
            options.IsBeforeTakhreejEstyaza = chkBeforeTakhreejEstyaza.IsChecked.Value;
            options.TakhreejLine = SelectedTakhreejLine;
            // The takhreej font combo holds FontFamily items and the family's Source name is what
            // gets stored.
            options.TakhreejFontName = ((FontFamily)cmbTakhreejFontName.SelectedItem).Source;
            options.TakhreejFontSize = int.Parse(((ComboBoxItem)cmbTakhreejFontSize.SelectedItem).Content.ToString());
            options.TakhreejColor = Library.Common.Helper.GetColor(cpTakhreejColor.SelectedColor.Value);

            // The preset name is taken from the combo's text as typed or selected.
            options.Name = cmbOptionsName.Text;

            return options;
        }
        /// <summary>
        /// Writes an OptionsDTO back into the controls, the reverse of GetOptions; each assignment
        /// may raise the control's change event, and those handlers rebuild the preview once it is
        /// enabled.
        /// </summary>
        private void SetOptions(OptionsDTO options)
        {
            SelectedQuranFont = options.QuranFont;
            // Size and font name combos are set through Text, so the matching item is picked by
            // its displayed text rather than by object identity.
            cmbQuranFontSize.Text = options.QuranFontSize.ToString();
            chkQuranBold.IsChecked = options.IsQuranBold;
            cpQuranColor.SelectedColor = Library.Common.Helper.GetColor(options.QuranColor);
            sQuranSpaces.Value = options.QuranSpace;
            cpQuranWaqfColor.SelectedColor = Library.Common.Helper.GetColor(options.QuranWaqfColor);
            cmbQuranPrackets.SelectedValue = options.QuranPracket;
            cpQuranHezbSagdaColor.SelectedColor = Library.Common.Helper.GetColor(options.QuranHezbSagdaColor);

            chkBeforeTakhreejKal.IsChecked = options.IsBeforeTakhreejKal;
            chkBeforeTakhreejBasmala.IsChecked = options.IsBeforeTakhreejBasmala;
            chkBeforeTakhreejEstyaza.IsChecked = options.IsBeforeTakhreejEstyaza;
            SelectedTakhreejLine = options.TakhreejLine;
            cmbTakhreejFontName.Text = options.TakhreejFontName;
            cmbTakhreejFontSize.Text = options.TakhreejFontSize.ToString();
            cpTakhreejColor.SelectedColor = Library.Common.Helper.GetColor( options.TakhreejColor);
        }
        /// <summary>
        /// Each Load method asks the document to move and refreshes the controls only when it
        /// reports success; on false the window keeps showing what it had.
        /// </summary>
        public void LoadByPage(int qeraId, int pageId)
        {
            if (!_doc.LoadByPage(qeraId, pageId))
                return;
            SynchronizeToDocument();
        }
        public void LoadByNextPage()
        {
            if (!_doc.LoadNextPage())
                return;
            SynchronizeToDocument();
        }
        public void LoadPreviousPage()
        {
            if (!_doc.LoadPreviousPage())
                return;
            SynchronizeToDocument();
        }
        public void LoadBySuraAya(int qeraId, int suraId, int ayaId)
        {
            if (!_doc.LoadBySuraAya(qeraId, suraId, ayaId))
                return;
            SynchronizeToDocument();
        }

        /// <summary>
        /// Only stores the search on the document and does not redraw; the next page load draws
        /// with it, as the search result handler triggers through LoadBySuraAya.
        /// </summary>
        public void LoadBySearch(SearchQuran search)
        {
            _doc.Search = search;
        }
        /// <summary>
        /// Unlike LoadBySearch, this redraws right away so the new advanced search state shows on
        /// the current page.
        /// </summary>
        public void LoadByAdvancedSearch(SearchQuranAdvanced search)
        {
            _doc.AdvacedSearch = search;
            SynchronizeToDocument();
        }

        /// <summary>
        /// Keeps a verse combo's earlier choice across a refill: null takes the default, a verse
        /// past the new end is clamped to the last one, otherwise it is kept. Example: verse 10 was
        /// selected and the new sura has 7 verses, so 7 is selected. Handlers are held off
        /// meanwhile so the change does not load a page.
        /// </summary>
        private void SynchronizeToVerse(ComboBox verseControl, object currentVerseId, object defaultVerseId)
        {
            _isServicesEnabled = false;
            if (currentVerseId == null)
                verseControl.SelectedItem = defaultVerseId;
            else if ((int)currentVerseId > verseControl.Items.Count)
                verseControl.SelectedItem = verseControl.Items.Count;
            else
                verseControl.SelectedItem =currentVerseId;
            _isServicesEnabled = true;
        }
        /// <summary>
        /// Copies the document's current qera, sura, verse and page into the controls with handlers
        /// held off, then renders the page HTML.
        /// </summary>
        private void SynchronizeToDocument()
        {
            _isServicesEnabled = false;
            cmbQeraat.SelectedValue = _doc.Current.QeraId;
            // The verse list is refilled before the sura and verse are set, so the document's
            // verse number already exists as an item when it is selected; the cast needs cmbSura
            // to have a selected value.
            if ((int)cmbSura.SelectedValue != _doc.Current.SuraId)
                FillVerse(cmbVerse, _doc.Current.SuraId);
            cmbSura.SelectedValue = _doc.Current.SuraId;
            cmbVerse.SelectedItem = _doc.Current.AyaNum;

            btnPagePrev.IsEnabled = _doc.Current.HasPrevious;
            tbPage.Text = _doc.Current.PageNum.ToString();
            btnPageNext.IsEnabled = _doc.Current.HasNext;
            _isServicesEnabled = true;

            DisplayDocument();
        }
        public void DisplayDocument()
        {
            // The browser is given the HTML string directly instead of a file or address.
            wbMainWindow.NavigateToString(_doc.Current.Content);
        }
        /// <summary>
        /// Renders a sample of the current options for the selected qera in the options browser.
        /// </summary>
        public void DisplayQuranPreview()
        {
            // Returns early before startup ends or with no qera chosen, since GetOptions and the
            // qera id both need filled controls.
            if (!_isPreviewEnabled || cmbQeraat.SelectedValue == null)
                return;
            OptionsDTO options = GetOptions();
            int qeraId = (int)cmbQeraat.SelectedValue;
            string preview = Library.LibraryBLL.Singleton.Instance.Qeraat.GetQeraPreview(qeraId, options);
            wbOptions.NavigateToString(preview);
        }

        /// <summary>
        /// Sizes the window, then fills languages, program types, brackets, fonts and presets in
        /// that order, and only then enables the preview and draws it; any exception is shown as a
        /// plain message instead of ending the app.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // No stored dimensions means the default layout size of 1280 by 950 is expected,
                // and a window of any other actual size makes the user choose between continuing
                // and closing.
                if (Library.LibraryBLL.Singleton.Instance.Dimensions.Dimensions == null)
                {
                    if (ActualHeight != 950 || ActualWidth != 1280)
                    {
                        // The question defaults to No and is shown in right-to-left reading order.
                        if (MessageBox.Show("الشاشة لديكم لا تدعم أبعاد البرنامج الافتراضية (العرض 1280 والطول 950)\r\nهل تريد الاستمرار؟", Title, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No, MessageBoxOptions.RtlReading) == MessageBoxResult.No)
                        {
                            Close();
                            return;
                        }
                    }
                    // After the user accepts, the content is scaled to fit the real window size.
                    Library.Common.WinScale.AdjustScale(this);
                }
                else
                {
                    // Stored dimensions set the window position and size and the size of the page
                    // browser directly, with no scaling step.
                    this.Width = Library.LibraryBLL.Singleton.Instance.Dimensions.Dimensions.App_Width;
                    this.Height = Library.LibraryBLL.Singleton.Instance.Dimensions.Dimensions.App_Height;
                    this.Top = Library.LibraryBLL.Singleton.Instance.Dimensions.Dimensions.App_Top;
                    this.Left = Library.LibraryBLL.Singleton.Instance.Dimensions.Dimensions.App_Left;
                    wbMainWindow.Width = Library.LibraryBLL.Singleton.Instance.Dimensions.Dimensions.Quran_Width;
                    wbMainWindow.Height = Library.LibraryBLL.Singleton.Instance.Dimensions.Dimensions.Quran_Height;
                }

                int langId = Library.LibraryBLL.Singleton.Instance.Languages.LangugaeId;
                cmbLanguages.ItemsSource = Library.LibraryBLL.Singleton.Instance.Languages.LoadLanguagesAll().DataView;
                cmbLanguages.SelectedValue = langId;
                // The language handler is called by hand because setting SelectedValue did not
                // always raise it; this call is what labels the window and fills the qeraat list.
                cmbLanguages_SelectionChanged(null, null);//NOTES: the selection was not changed (sometimes not fired, didn't know why)

                cmbProgram.ItemsSource = Enum.GetValues(typeof(ProgramType)).Cast<ProgramType>();
                cmbProgram.SelectedIndex = 0;

                cmbQuranPrackets.ItemsSource = Enum.GetValues(typeof(Prackets)).Cast<Prackets>();
                // Index 1 makes the second Prackets value the default bracket style.
                cmbQuranPrackets.SelectedIndex = 1;

                cmbTakhreejFontName.Text = "KFGQPC_Uthman_Taha_Naskh";

                cmbOptionsName.ItemsSource = Library.LibraryBLL.Singleton.Instance.Options.DataView;
                cmbOptionsName.SelectedIndex = 0;

                // From here on, option changes refresh the preview.
                _isPreviewEnabled = true;

                DisplayQuranPreview();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Dragging with the left button anywhere on the window moves it, through DragMove.
        /// </summary>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == System.Windows.Input.MouseButton.Left)
                this.DragMove();
        }
        /// <summary>
        /// Closes the keyboard form so it does not outlive the main window.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            _keyboardForm.Close();
        }


        //Start Quran Page Footer
        private void btnPagePrev_Click(object sender, RoutedEventArgs e)
        {
            LoadPreviousPage();
        }
        private void btnPageNext_Click(object sender, RoutedEventArgs e)
        {
            LoadByNextPage();
        }
        /// <summary>
        /// Any text the document rejects as a page number is replaced at once by the current page
        /// number, so the box always holds a valid page.
        /// </summary>
        private void tbPage_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!_doc.CheckPage(tbPage.Text))
            {
                tbPage.Text = _doc.Current.PageNum.ToString();
                return;
            }
        }
        /// <summary>
        /// Loads only on Return, using the page number parsed by CheckPage, in the qera now
        /// selected in cmbQeraat.
        /// </summary>
        private void tbPage_KeyDown(object sender, KeyEventArgs e)//NOTES: TextChanged doesn't workwell but KeyDown works
        {
            int val;
            if (e.Key == Key.Return)
            {
                // An invalid page on Return also resets the box to the current page instead of
                // loading.
                if (!_doc.CheckPage(tbPage.Text, out val))
                {
                    tbPage.Text = _doc.Current.PageNum.ToString();
                    return;
                }
                else
                    LoadByPage((int)cmbQeraat.SelectedValue, val);
            }
        }
        //End Quran Page Footer

        //Start Dispaly Options Tab
        private void cmbLanguages_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A null language, as when the list is empty, changes nothing; otherwise the wait
            // cursor stays until the end of the method.
            if (cmbLanguages.SelectedValue == null)
                return;
            Mouse.OverrideCursor = Cursors.Wait;

            int langId = (int)cmbLanguages.SelectedValue;

            // The language is loaded first so its code, direction and strings are ready for the
            // options list and every label below.
            Library.LibraryBLL.Singleton.Instance.Languages.LoadLanguage(langId);
            Library.LibraryBLL.Singleton.Instance.Options.ChangeLanguage(Library.LibraryBLL.Singleton.Instance.Languages.LangugaeCode);
            // The options list is reloaded for the new language, so the first preset is selected
            // again and applied through its selection handler.
            cmbOptionsName.SelectedIndex = 0;

            // Only the gForm element's flow direction is switched, following the language's
            // right-to-left flag.
            this.gForm.FlowDirection = Library.LibraryBLL.Singleton.Instance.Languages.IsLanguageRightToLeft ? System.Windows.FlowDirection.RightToLeft : System.Windows.FlowDirection.LeftToRight;
            Title = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("MainWindow_Title");
            gbDisplayOptions.Header = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("gbDisplayOptions_Header");
            lblQeraat.Content = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("lblQeraat_Content");
            lblSura.Content = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("lblSura_Content");
            lblVerse.Content = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("lblVerse_Content");


            //Start Program Export
            tiExport.Header = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("tiExport_Header");
            gbExportScope.Header = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("gbExportScope_Header");
            lblSuraFrom.Content = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("lblSuraFrom_Content");
            lblVerseFrom.Content = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("lblVerseFrom_Content");
            btnUpdateVerseFrom.ToolTip = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("btnUpdateVerseFrom_Tooltip");
            lblSuraTo.Content = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("lblSuraTo_Content");
            lblVerseTo.Content = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("lblVerseTo_Content");
            btnUpdateVerseTo.ToolTip = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("btnUpdateVerseTo_Tooltip");
            lblWordFrom.Content = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("lblWordFrom_Content");
            lblWordTo.Content = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("lblWordTo_Content");
            lblProgram.Content = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("lblProgram_Content");
            tbProgramHelp.Text = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("tbProgramHelp_Text");
            // Setting tbProgramHelp.Text replaces its inlines, so the hyperlink is refilled with
            // the new caption and appended again after the text.
            hlProgramHelp.Inlines.Clear();
            hlProgramHelp.Inlines.Add(Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("hlProgramHelp_Inlines"));
            tbProgramHelp.Inlines.Add(hlProgramHelp);
            btnExport.Content = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("btnExport_Content");
            btnExportSelected.Content = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("btnExportSelected_Content");
            //End Program Export

            //Start Options
            gbOptions.Header = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("gbOptions_Header");
            lblQuranText.Content = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("lblQuranText_Content");
            rbQuranFontNormal.Content = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("rbQuranFontNormal_Content");
            rbQuranFontUnicode.Content = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("rbQuranFontUnicode_Content");
            lblQuranFontSize.Content = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("lblQuranFontSize_Content");
            lblQuranBold.Content = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("lblQuranBold_Content");
            lblQuranColor.Content = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("lblQuranColor_Content");
            lblQuranSpaces.Content = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("lblQuranSpaces_Content");
            lblQuranWaqfColor.Content = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("lblQuranWaqfColor_Content");
            lblQuranPrackets.Content = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("lblQuranPrackets_Content");
            lblQuranHezbSagdaColor.Content = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("lblQuranHezbSagdaColor_Content");
            lblOptionsStart.Content = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("lblOptionsStart_Content");
            lblBeforeTakhreejKal.Content = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("lblBeforeTakhreejKal_Content");
            lblBeforeTakhreejBasmala.Content = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("lblBeforeTakhreejBasmala_Content");
            lblBeforeTakhreejEstyaza.Content = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("lblBeforeTakhreejEstyaza_Content");
            lblOptionsEnd.Content = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("lblOptionsEnd_Content");
            rbTakhreejLineNone.Content = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("rbTakhreejLineNone_Content");
            rbTakhreejLineSame.Content = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("rbTakhreejLineSame_Content");
            rbTakhreejLineNew.Content = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("rbTakhreejLineNew_Content");
            lblTakhreejFontName.Content = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("lblTakhreejFontName_Content");
            lblTakhreejFontSize.Content = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("lblTakhreejFontSize_Content");
            lblTakhreejColor.Content = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("lblTakhreejColor_Content");
            lblOptionsSave.Content = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("lblOptionsSave_Content");
            lblOptionsName.Content = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("lblOptionsName_Content");
            btnOptionsSave.Content = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("btnOptionsSave_Content");
            btnOptionsNew.Content = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("btnOptionsNew_Content");
            btnOptionsDelete.Content = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("btnOptionsDelete_Content");
            //End Options

            //Start Search
            tiSearch.Header = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("tiSearch_Header");
            gbSearch.Header = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("gbSearch_Header");
            lblSearchText.Content = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("lblSearchText_Content");
            gbSearchResult.Header = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("gbSearchResult_Header");
            lblResultDescription.Content = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("lblResultDescription_Content");
            //End Search

            //Start Advanced Search
            tiAdvancedSearch.Header = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("tiAdvancedSearch_Header");
            gbAdvancedSearch.Header = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("gbAdvancedSearch_Header");
            lblAdvancedSearchText.Content = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("lblAdvancedSearchText_Content");
            btnAdvancedSearch.Content = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("btnAdvancedSearch_Content");
            lblSearchType.Content = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("lblSearchType_Content");
            rbSearchTypeExact.Content = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("rbSearchTypeExact_Content");
            rbSearchTypeStem.Content = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("rbSearchTypeStem_Content");
            rbSearchTypeRoot.Content = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("rbSearchTypeRoot_Content");
            lblSearchOrder.Content = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("lblSearchOrder_Content");
            rbSearchWordsAll.Content = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("rbSearchWordsAll_Content");
            rbSearchWordsAny.Content = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("rbSearchWordsAny_Content");
            lblMissSpell.Content = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("lblMissSpell_Content");
            rbSearchOrderOrdered.Content = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("rbSearchOrderOrdered_Content");
            rbSearchOrderSemiordered.Content = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("rbSearchOrderSemiordered_Content");
            rbSearchOrderDisordered.Content = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("rbSearchOrderDisordered_Content");
            gbAdvancedSearchResult.Header = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("gbAdvancedSearchResult_Header");
            lblAdvancedResultDescription.Content = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("lblAdvancedResultDescription_Content");
            //End Advanced Search

            ///Start footer
            btnInformation.Content = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("btnInformation_Content");
            btnHelp.Content = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("btnHelp_Content");
            btnExit.Content = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("btnExit_Content");

            var lang = Library.LibraryBLL.Singleton.Instance.Languages.LangugaeCode;
            // Title and trial images are loaded from a folder named after the language code,
            // relative to the application.
            imgTitle.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("Resources\\Languages\\" + lang + "\\Images\\Title.png", UriKind.Relative));
            imgTrialVersion.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("Resources\\Languages\\" + lang + "\\Images\\TrialVersion.png", UriKind.Relative));
            //End footer

            //Start Qeraat
            int qeraId = cmbQeraat.SelectedValue == null ? 1 : (int)cmbQeraat.SelectedValue;
            cmbQeraat.ItemsSource = Library.LibraryBLL.Singleton.Instance.Qeraat.LoadQeraatAll(langId).DataView;
            cmbQeraat.SelectedValue = qeraId;
            // Called by hand for the same reason as the language call; it reloads suras, verses
            // and the page for the new language.
            cmbQeraat_SelectionChanged(null, null);//NOTES: the selection was not changed (sometimes not fired, didn't know why)
            //End Qeraat

            //resultset
            if (gbSearchResult.Visibility == System.Windows.Visibility.Visible)
            {
                var search = Library.LibraryBLL.Singleton.Instance.Qeraat.Search;
                if (search == null || search.RowsCount == 0)
                {
                    lblResultDescription.Content = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("Msg_NoSearchResult");
                }
                else
                {
                    lblResultDescription.Content = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("Msg_SearchResultCount") + search.RowsCount;
                    lbSearchResult.ItemsSource = search.ToList();
                }
            }
            if (gbAdvancedSearchResult.Visibility == System.Windows.Visibility.Visible)
            {
                if (_searchResult == null || _searchResult.RowsCount == 0)
                {
                    lblAdvancedResultDescription.Content = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("Msg_NoSearchResult");
                }
                else
                {
                    lblAdvancedResultDescription.Content = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("Msg_SearchResultCount") + _searchResult.RowsCount;

                    // The stored advanced results are translated in place before being listed
                    // again.
                    Library.LibraryBLL.Singleton.Instance.Languages.Translate(_searchResult);
                    lbAdvancedSearchResult.ItemsSource = _searchResult.ToList();
                }
            }

            // Restores the normal cursor set at the start of this handler.
            Mouse.OverrideCursor = Cursors.Arrow;
        }

        //Start Qeraat Select
        private void cmbQeraat_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Reloads the suras for the chosen qera and language, then rebinds the from, to and
            // main sura combos, keeping each one's previous sura or falling back to sura 1, and
            // runs each combo's handler by hand so its verses, words and page follow; blocked
            // while code is setting selections.
            if (cmbQeraat.SelectedValue == null || !_isServicesEnabled)
                return;

            //swar
            _swar = Library.LibraryBLL.Singleton.Instance.Qeraat.LoadSwarByQera((int)cmbQeraat.SelectedValue, Library.LibraryBLL.Singleton.Instance.Languages.LangugaeId);

            //ones for load qeraa
            object suraFromValue = cmbSuraFrom.SelectedValue;
            // The previous sura value is read before the new source is bound, because rebinding
            // can clear the selection.
            cmbSuraFrom.ItemsSource = _swar.DataView;
            cmbSuraFrom.SelectedValue = (suraFromValue == null ? 1 : suraFromValue);
            cmbSuraFrom_SelectionChanged(null, null);//NOTES: the selection was not changed (sometimes not fired, didn't know why)
            
            object suraToValue = cmbSuraTo.SelectedValue;
            cmbSuraTo.ItemsSource = _swar.DataView;
            cmbSuraTo.SelectedValue = (suraToValue == null ? 1 : suraToValue);
            cmbSuraTo_SelectionChanged(null, null);//NOTES: the selection was not changed (sometimes not fired, didn't know why)
            
            object suraValue = cmbSura.SelectedValue;
            cmbSura.ItemsSource = _swar.DataView;
            cmbSura.SelectedValue = (suraValue == null ? 1 : suraValue);
            // The main sura is done last so the page shown follows the newly chosen qera.
            cmbSura_SelectionChanged(null, null);//NOTES: the selection was not changed (sometimes not fired, didn't know why)
            
            DisplayQuranPreview();
        }
        private void cmbSura_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Refills the main verse list for the new sura, keeps the earlier verse when it still
            // exists or clamps it to the last one, defaulting to verse 1, then loads that verse.
            if (cmbSura.SelectedValue == null || !_isServicesEnabled)
                return;

            // The old verse is read before FillVerse clears the items.
            object currentVerse = cmbVerse.SelectedItem;
            FillVerse(cmbVerse, (int)cmbSura.SelectedValue);
            SynchronizeToVerse(cmbVerse, currentVerse, 1);

            // The verse handler is called by hand because SynchronizeToVerse held handlers off
            // while selecting.
            cmbVerse_SelectionChanged(null, null);//NOTES: the selection was not changed (sometimes not fired, didn't know why)
        }
        private void cmbVerse_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Loads the page of the chosen qera, sura and verse; all three must be selected and
            // handlers must be enabled.
            if (cmbQeraat.SelectedValue == null || cmbSura.SelectedValue == null || cmbVerse.SelectedItem == null || !_isServicesEnabled)
                return;
            LoadBySuraAya((int)cmbQeraat.SelectedValue, (int)cmbSura.SelectedValue, (int)cmbVerse.SelectedItem);
        }
        //End Qeraat Select

        //Start Program Export
        private void cmbSuraFrom_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Unlike most handlers this one does not check _isServicesEnabled, so it also runs
            // during qera reloads. It refills the start verses, keeps the earlier start verse or
            // verse 1, reloads the start words, and then keeps the range ordered.
            if (cmbSuraFrom.SelectedValue == null)
                return;

            // The old start verse is read before the refill so it can be kept or clamped.
            object currentVerse = cmbVerseFrom.SelectedItem;
            FillVerse(cmbVerseFrom, (int)cmbSuraFrom.SelectedValue);
            SynchronizeToVerse(cmbVerseFrom, currentVerse, 1);

            cmbVerseFrom_SelectionChanged(null, null);//NOTES: the selection was not changed (sometimes not fired, didn't know why)

            //developer select "from" for verse after "to" verse
            if (cmbSuraTo.SelectedValue != null && (int)cmbSuraTo.SelectedValue < (int)cmbSuraFrom.SelectedValue)
            {
                // When the end sura lies before the new start sura, the end moves to the start
                // sura and its verses are refilled.
                cmbSuraTo.SelectedValue = cmbSuraFrom.SelectedValue;
                cmbSuraTo_SelectionChanged(null, null);//NOTES: the selection was not changed (sometimes not fired, didn't know why)

                // The end is then placed on the last verse of that sura, so the range covers the
                // start sura to its end; the lookup uses sura id minus one as the index into
                // _swar.
                cmbVerseTo.SelectedItem = _swar[(int)cmbSuraTo.SelectedValue - 1].VerseCount;
            }
        }
        private void cmbVerseFrom_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Needs a qera, a start sura and a start verse, and handlers enabled, before loading
            // words.
            if (cmbQeraat.SelectedValue == null || cmbSuraFrom.SelectedValue == null || cmbVerseFrom.SelectedItem == null || !_isServicesEnabled)
                return;

            // Refills the start words for the start verse and selects the first one, so a new
            // start verse always begins at its first word.
            FillWord(cmbWordFrom, (int)cmbQeraat.SelectedValue, (int)cmbSuraFrom.SelectedValue, (int)cmbVerseFrom.SelectedItem);
            
            // Afterwards, within one sura, an end verse lying before the start verse is moved up
            // to the start verse.
            cmbWordFrom.SelectedIndex = 0;

            //developer select "from" word after "to" word but in same verse
            if (cmbVerseTo.SelectedItem != null && (int)cmbSuraTo.SelectedValue == (int)cmbSuraFrom.SelectedValue && (int)cmbVerseTo.SelectedItem < (int)cmbVerseFrom.SelectedItem)
                cmbVerseTo.SelectedItem = cmbVerseFrom.SelectedItem;
        }
        private void cmbWordFrom_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
        /// <summary>
        /// Sets the range start from the first word selected in the page browser: the word id is
        /// resolved to sura, verse and word, then sura, verse and word combos are moved in that
        /// order only where they differ.
        /// </summary>
        private void btnUpdateVerseFrom_Click(object sender, RoutedEventArgs e)
        {
            var ids = GetWebbrowserSelectedWordIds();
            if (ids == null || ids.Count == 0)
                return;

            // The id string comes from the WordId regex, which only matches digits, so it parses
            // as an integer.
            int wordid = int.Parse(ids[0]);
            var info = _doc.GetByWord((int)cmbQeraat.SelectedValue, wordid);

            // The sura handler is called by hand so the start verse and word lists follow the new
            // sura before the verse is set.
            if ((int)cmbSuraFrom.SelectedValue != info.SuraId)
            {
                cmbSuraFrom.SelectedValue = info.SuraId;
                cmbSuraFrom_SelectionChanged(null, null);
            }
            // The casts here need the start verse and start word combos to already hold
            // selections.
            if ((int)cmbVerseFrom.SelectedItem != info.AyaNum)
                cmbVerseFrom.SelectedItem = info.AyaNum;
            // Single expects exactly one word item in the start list with this id, so the list
            // must already hold the words of info.AyaNum.
            if ((int)((ComboBoxItem)cmbWordFrom.SelectedItem).Tag != info.WordId)
                cmbWordFrom.SelectedItem = cmbWordFrom.Items.Cast<ComboBoxItem>().Where(m => (int)m.Tag == info.WordId).Single();

            
        }
        private void cmbSuraTo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Moves an end sura that lies before the start sura up to the start sura, refills the
            // end verses, keeps the earlier end verse or clamps it, and defaults to the last verse
            // of the sura.
            if (cmbSuraTo.SelectedValue == null)
                return;
            
            //developer select "to" verse before "from" verse
            if ((int)cmbSuraTo.SelectedValue < (int)cmbSuraFrom.SelectedValue)
                cmbSuraTo.SelectedValue = cmbSuraFrom.SelectedValue;

            object currentVerse = cmbVerseTo.SelectedItem;
            int verseCount = FillVerse(cmbVerseTo, (int)cmbSuraTo.SelectedValue);
            // Passing verseCount as the default makes a fresh end selection cover the whole sura;
            // for a sura with 7 verses, verse 7 is chosen.
            SynchronizeToVerse(cmbVerseTo, currentVerse, verseCount);

            // Called by hand because handlers were held off during SynchronizeToVerse.
            cmbVerseTo_SelectionChanged(null, null);//NOTES: the selection was not changed (sometimes not fired, didn't know why)
        }
        private void cmbVerseTo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Needs a qera, an end sura and an end verse, and handlers enabled.
            if (cmbQeraat.SelectedValue == null || cmbSuraTo.SelectedValue == null || cmbVerseTo.SelectedItem == null || !_isServicesEnabled)
                return;

            //developer select "to" verse before "from" verse when same sura
            if ((int)cmbSuraTo.SelectedValue == (int)cmbSuraFrom.SelectedValue && (int)cmbVerseTo.SelectedItem < (int)cmbVerseFrom.SelectedItem)
                cmbVerseTo.SelectedItem = cmbVerseFrom.SelectedItem;

            // After pulling an end verse before the start verse up to it within one sura, the end
            // words are refilled and the last word is selected: with 9 words, index 8; with none,
            // -1.
            cmbWordTo.SelectedIndex = FillWord(cmbWordTo, (int)cmbQeraat.SelectedValue, (int)cmbSuraTo.SelectedValue, (int)cmbVerseTo.SelectedItem) - 1;
        }
        private void cmbWordTo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
        /// <summary>
        /// Sets the range end from the last word selected in the page browser, mirroring the start
        /// update.
        /// </summary>
        private void btnUpdateVerseTo_Click(object sender, RoutedEventArgs e)
        {
            var ids = GetWebbrowserSelectedWordIds();
            if (ids == null || ids.Count == 0)
                return;
            
            // The last id in the selection marks the end of the range.
            int wordid = int.Parse( ids[ids.Count - 1]);
            var info = _doc.GetByWord((int)cmbQeraat.SelectedValue, wordid);
            // Leaves the range as it is when the chosen end lies before the start, comparing sura,
            // then verse, then word id. Example: start is sura 2, verse 5, word 100 and the chosen
            // end is sura 2, verse 5, word 98, so the method returns.
            if ((int)cmbSuraFrom.SelectedValue > info.SuraId || ((int)cmbSuraFrom.SelectedValue == info.SuraId && ((int)cmbVerseFrom.SelectedItem > info.AyaNum || ((int)cmbSuraFrom.SelectedValue == info.SuraId && (int)cmbVerseFrom.SelectedItem == info.AyaNum && (int)((ComboBoxItem)cmbWordFrom.SelectedItem).Tag > info.WordId))))
                return;

            // The sura handler runs first so the end verse and word lists match the new sura
            // before they are set.
            if ((int)cmbSuraTo.SelectedValue != info.SuraId)
            {
                cmbSuraTo.SelectedValue = info.SuraId;
                cmbSuraTo_SelectionChanged(null, null);
            }
            if ((int)cmbVerseTo.SelectedItem != info.AyaNum)
                cmbVerseTo.SelectedItem = info.AyaNum;
            // Single expects exactly one end word item with this id, so the list must hold the
            // words of info.AyaNum.
            if ((int)((ComboBoxItem)cmbWordTo.SelectedItem).Tag != info.WordId)
                cmbWordTo.SelectedItem = cmbWordTo.Items.Cast<ComboBoxItem>().Where(m => (int)m.Tag == info.WordId).Single();
        }

        private void cmbProgram_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cmbProgram.SelectedValue == null)
                return;

            // Illustrator and Photoshop open the help popup; every other program type closes it.
            switch ((ProgramType)cmbProgram.SelectedValue)
            {
                case ProgramType.Illustrator:
                case ProgramType.Photoshop:
                    popupProgramsHelp.IsOpen = true;
                    break;
                default:
                    popupProgramsHelp.IsOpen = false;
                    break;
            }
        }
        private void popupProgramHelpClose_Click(object sender, RoutedEventArgs e)
        {
            popupProgramsHelp.IsOpen = false;
        }
        private void btnProgramsHelp_Click(object sender, RoutedEventArgs e)
        {
            // Opens the help PDF for the chosen program from the Data folder of the current
            // language, then closes the popup; for other program types only the popup closes.
            var lang = Library.LibraryBLL.Singleton.Instance.Languages.LangugaeCode;
            switch ((ProgramType)cmbProgram.SelectedValue)
            {
                case ProgramType.Photoshop:
                    System.Diagnostics.Process.Start(AppDomain.CurrentDomain.BaseDirectory + "Data\\" + lang + "\\Help_Photoshop.pdf");
                    break;
                case ProgramType.Illustrator:
                    System.Diagnostics.Process.Start(AppDomain.CurrentDomain.BaseDirectory + "Data\\" + lang + "\\Help_illustrator.pdf");
                    break;
            }
            popupProgramsHelp.IsOpen = false;
        }
        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            // Export needs a program type, a qera and both a start and an end word; with any one
            // missing it does nothing.
            if (cmbProgram.SelectedValue == null || cmbQeraat.SelectedValue == null || cmbWordFrom.SelectedItem == null || cmbWordTo.SelectedItem == null)
                return;

            // The range is passed as the start and end word ids from the word items' Tag values,
            // with the current options; the job then runs inside the modal progress window.
            var program = Library.LibraryBLL.Singleton.Instance.Qeraat.CreateProgram((ProgramType)cmbProgram.SelectedValue, (int)cmbQeraat.SelectedValue, (int)((ComboBoxItem)cmbWordFrom.SelectedItem).Tag, (int)((ComboBoxItem)cmbWordTo.SelectedItem).Tag, GetOptions());
            Forms.winProgress w = new Forms.winProgress(program);
            w.Title = Title;
            w.ShowDialog();
        }
        private void btnExportSelected_Click(object sender, RoutedEventArgs e)
        {
            // The same four selections must exist, and the browser must have a word selection, or
            // nothing changes.
            if (cmbProgram.SelectedValue == null || cmbQeraat.SelectedValue == null || cmbWordFrom.SelectedItem == null || cmbWordTo.SelectedItem == null)
                return;
            var ids = GetWebbrowserSelectedWordIds();
            if (ids == null || ids.Count == 0)
                return;

            // The start and end are set from the selection before exporting, so the export uses
            // the selected words; an end before the start leaves the old end in place.
            btnUpdateVerseFrom_Click(null, null);
            btnUpdateVerseTo_Click(null, null);

            btnExport_Click(null, null);
        }


        //Start Options Tab
        private void chkBeforeTakhreejKal_Checked(object sender, RoutedEventArgs e)
        {
            // Checking Kal unchecks Basmala and Estyaza, so Kal never stays checked together with
            // either; the null checks cover events raised while the window is still being built,
            // before those fields are set.
            if (chkBeforeTakhreejKal.IsChecked == true && chkBeforeTakhreejBasmala != null && chkBeforeTakhreejEstyaza != null)
                chkBeforeTakhreejBasmala.IsChecked = chkBeforeTakhreejEstyaza.IsChecked = false;
        }
        private void chkBeforeTakhreejBasmala_Checked(object sender, RoutedEventArgs e)
        {
            // Checking Basmala unchecks Kal; Estyaza below follows the same rule.
            if (chkBeforeTakhreejBasmala.IsChecked.Value)
            {
                chkBeforeTakhreejKal.IsChecked = false;
            }
        }
        private void chkBeforeTakhreejEstyaza_Checked(object sender, RoutedEventArgs e)
        {
            if (chkBeforeTakhreejEstyaza.IsChecked.Value)
            {
                chkBeforeTakhreejKal.IsChecked = false;
            }
        }

        /// <summary>
        /// Each options handler below redraws the preview, which DisplayQuranPreview skips until
        /// startup has finished.
        /// </summary>
        private void rbQuran_Checked(object sender, RoutedEventArgs e)
        {
            DisplayQuranPreview();
        }
        private void cmbQuran_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DisplayQuranPreview();
        }
        private void chkQuran_CheckedChanged(object sender, RoutedEventArgs e)
        {
            DisplayQuranPreview();
        }
        private void cpQuran_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Color?> e)
        {
            DisplayQuranPreview();
        }
        private void sQuran_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The text box shows the slider's number and is checked for null because the slider
            // can raise this event during window construction.
            if (tbQuranSpaces != null)
                tbQuranSpaces.Text = sQuranSpaces.Value.ToString();
            DisplayQuranPreview();
        }

        private void cmbOptionsName_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index -1 means no preset is selected and nothing is applied.
            if (cmbOptionsName.SelectedIndex == -1)
                return;

            // Preset 0 can be neither saved over nor deleted, so both buttons are off for it and
            // on for every other preset.
            btnOptionsSave.IsEnabled = btnOptionsDelete.IsEnabled = (cmbOptionsName.SelectedIndex != 0);
            // Presets are looked up by their position in the combo, so the combo order must match
            // the options store.
            var options = Library.LibraryBLL.Singleton.Instance.Options[cmbOptionsName.SelectedIndex];
            SetOptions(options);
        }
        private void btnOptionsSave_Click(object sender, RoutedEventArgs e)
        {
            if (cmbOptionsName.SelectedIndex == -1)
                return;

            var options = GetOptions();
            // Overwrites the preset at the selected position with the current controls, using the
            // name text from GetOptions.
            Library.LibraryBLL.Singleton.Instance.Options.Update(cmbOptionsName.SelectedIndex, options);
        }
        private void btnOptionsNew_Click(object sender, RoutedEventArgs e)
        {
            Forms.winInputText win = new Forms.winInputText();
            win.Title = this.Title;
            // Only a dialog closed with true saves the preset; the current controls are stored
            // under the typed name.
            if (win.ShowDialog() == true)
            {
                var name = win.tbValue.Text;

                var options = GetOptions();
                options.Name = name;

                Library.LibraryBLL.Singleton.Instance.Options.Add(options);
                // The new preset is selected by name, which raises its selection handler and loads
                // it back into the controls.
                cmbOptionsName.SelectedValue = name;
            }
        }
        private void btnOptionsDelete_Click(object sender, RoutedEventArgs e)
        {
            if (cmbOptionsName.SelectedIndex < 0)
                return;
            // After deleting, selection returns to preset 0, which also turns the save and delete
            // buttons off.
            Library.LibraryBLL.Singleton.Instance.Options.Delete(cmbOptionsName.SelectedIndex);
            cmbOptionsName.SelectedIndex = 0;
        }
        //End Options Tab

        //Start Search Tab
        private void tbSearchText_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Whitespace-only text counts as empty: the search is removed from the document, and
            // the results panel and clear button are hidden.
            if (string.IsNullOrEmpty(tbSearchText.Text.Trim()))
            {
                LoadBySearch(null);

                gbSearchResult.Visibility = System.Windows.Visibility.Collapsed;
                btnSearchClear.Visibility = System.Windows.Visibility.Collapsed;

                lblResultDescription.Content = "";
                lbSearchResult.ItemsSource = null;
            }
            else
            {
                // Filters the shared search object with the trimmed text and shows the results
                // panel, with a wait cursor during the filter.
                Mouse.OverrideCursor = Cursors.Wait;
                var search = Library.LibraryBLL.Singleton.Instance.Qeraat.Search;
                search.Filter(tbSearchText.Text.Trim());
                Mouse.OverrideCursor = Cursors.Arrow;

                gbSearchResult.Visibility = System.Windows.Visibility.Visible;
                btnSearchClear.Visibility = System.Windows.Visibility.Visible;

                // With no rows the document search is removed and a no-results message is shown;
                // otherwise the search is handed to the document, the count is shown and the list
                // scrolls to its first result.
                if (search == null || search.RowsCount == 0)
                {
                    LoadBySearch(null);
                    lblResultDescription.Content = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("Msg_NoSearchResult");
                    lbSearchResult.ItemsSource = null;
                }
                else
                {
                    LoadBySearch(search);
                    lblResultDescription.Content = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("Msg_SearchResultCount") + search.RowsCount;
                    lbSearchResult.ItemsSource = search.ToList();

                    lbSearchResult.ScrollIntoView(lbSearchResult.Items[0]);
                }
            }
        }
        private void lbSearchResult_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lbSearchResult.SelectedItem == null)
                return;
            var item = (SearchQuranDTO)lbSearchResult.SelectedItem;
            // A result from another qera is mapped to its place in the qera shown now before the
            // page is loaded, so the page stays in the current qera.
            if (_doc.Current.QeraId != item.QeraId)
                item = Library.LibraryBLL.Singleton.Instance.Qeraat.Document.Search.GetQeraMap(item, _doc.Current.QeraId);
            LoadBySuraAya(item.QeraId, item.SuraId, item.AyaNum);
        }
        private void btnSearchClear_Click(object sender, RoutedEventArgs e)
        {
            tbSearchText.Text = "";
            // The handler is called by hand after clearing, so the result list and document search
            // are reset even when no change event fired.
            tbSearchText_TextChanged(null, null); //NOTES: the searchtext isn't completly "cleared"
            tbSearchText.Focus();
        }
        //End Search Tab

        //Start Advanced Search Tab
        private void rbSearchWords_Checked(object sender, RoutedEventArgs e)
        {
            // Order choices apply only to an all-words search, so they are enabled only while All
            // is checked; the null checks cover events raised during construction.
            if (rbSearchOrderOrdered != null && rbSearchOrderSemiordered != null && rbSearchOrderDisordered != null)
                rbSearchOrderSemiordered.IsEnabled = rbSearchOrderOrdered.IsEnabled = rbSearchOrderDisordered.IsEnabled = (rbSearchWordsAll.IsChecked == true);
        }
        /// <summary>
        /// Return runs the advanced search, as the search button does.
        /// </summary>
        private void tbAdvancedSearchText_KeyDown(object sender, KeyEventArgs e)//NOTES: TextChanged doesn't workwell but KeyDown works
        {
            if (e.Key == Key.Return)
                btnAdvancedSearch_Click(null, null);
        }
        /// <summary>
        /// Empty or whitespace text clears the advanced search and hides its panel; otherwise it
        /// runs a new search with the chosen word mode, match type, order and misspelling flag.
        /// </summary>
        private void btnAdvancedSearch_Click(object sender, RoutedEventArgs e)
        {
            if (tbAdvancedSearchText.Text.Trim() == "")
            {
                LoadByAdvancedSearch(null);

                gbAdvancedSearchResult.Visibility = System.Windows.Visibility.Collapsed;
                btnAdvancedSearchClear.Visibility = System.Windows.Visibility.Collapsed;

                lblAdvancedResultDescription.Content = "";
                lbAdvancedSearchResult.ItemsSource = null;
            }
            else
            {
                // The search is run for the current language id.
                int langId = Library.LibraryBLL.Singleton.Instance.Languages.LangugaeId;
                // The defaults are all words, the Exact type
                // and Disordered order.
                var typeWords = SearchTextWords.All;
                if (rbSearchWordsAny.IsChecked == true)
                    typeWords = SearchTextWords.Any;
                var typeType = SearchTextType.Exact;
                if (rbSearchTypeStem.IsChecked == true)
                    typeType = SearchTextType.Stem;
                else if (rbSearchTypeRoot.IsChecked == true)
                    typeType = SearchTextType.Root;
                var typeOrder = SearchTextOrder.Disordered;
                if (rbSearchOrderSemiordered.IsChecked == true)
                    typeOrder = SearchTextOrder.Semiordered;
                else if (rbSearchOrderOrdered.IsChecked == true)
                    typeOrder = SearchTextOrder.Ordered;

                Mouse.OverrideCursor = Cursors.Wait;
                // The result is kept in _searchResult so a language change can translate and list
                // it again.
                _searchResult = Library.LibraryBLL.Singleton.Instance.Qeraat.CreateSearch(langId, tbAdvancedSearchText.Text.Trim(), typeWords, typeType, typeOrder, chMissSpell.IsChecked.Value);
                Mouse.OverrideCursor = Cursors.Arrow;

                gbAdvancedSearchResult.Visibility = System.Windows.Visibility.Visible;
                btnAdvancedSearchClear.Visibility = System.Windows.Visibility.Visible;

                // As in the simple search, no rows clears the document's advanced search and shows
                // a message; otherwise the page redraws with the new search at once and the list
                // scrolls to its top.
                if (_searchResult == null || _searchResult.RowsCount == 0)
                {
                    LoadByAdvancedSearch(null);
                    lblAdvancedResultDescription.Content = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("Msg_NoSearchResult");
                    lbAdvancedSearchResult.ItemsSource = null;
                }
                else
                {
                    LoadByAdvancedSearch(_searchResult);
                    lblAdvancedResultDescription.Content = Library.LibraryBLL.Singleton.Instance.Languages.GetItemValue("Msg_SearchResultCount") + _searchResult.RowsCount;
                    lbAdvancedSearchResult.ItemsSource = _searchResult.ToList();
                    lbAdvancedSearchResult.ScrollIntoView(lbAdvancedSearchResult.Items[0]);
                }
            }
        }
        private void lbAdvancedSearchResult_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lbAdvancedSearchResult.SelectedItem == null)
                return;

            var item = (SearchQuranAdvancedDTO)lbAdvancedSearchResult.SelectedItem;
            // Results from another qera are mapped to the current qera through the document's
            // advanced search before the verse is loaded.
            if (_doc.Current.QeraId != item.QeraId)
                item = Library.LibraryBLL.Singleton.Instance.Qeraat.Document.AdvacedSearch.GetQeraMap(item, _doc.Current.QeraId);
            LoadBySuraAya(item.QeraId, item.SuraId, item.AyaNum);
        }
        private void btnAdvancedSearchClear_Click(object sender, RoutedEventArgs e)
        {
            tbAdvancedSearchText.Text = "";
            // Calling the search handler with empty text resets the results and the document's
            // advanced search.
            btnAdvancedSearch_Click(null, null);//NOTES: the advanced searchtext wasn't cleared
            tbAdvancedSearchText.Focus();
        }
        //End Advanced Search Tab

        //Start Footer
        private void btnInformation_Click(object sender, RoutedEventArgs e)
        {
            // The information window opens as a modal dialog.
            Forms.winInformation w = new Forms.winInformation();
            w.ShowDialog();
        }
        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            var lang = Library.LibraryBLL.Singleton.Instance.Languages.LangugaeCode;
            // Opens the general help PDF for the current language from the Data folder.
            System.Diagnostics.Process.Start(AppDomain.CurrentDomain.BaseDirectory + "Data\\" + lang + "\\Generalhelp.pdf");
        }
        private void btnKeyboard_Click(object sender, RoutedEventArgs e)
        {
            // Closing before opening means a second click shows the one keyboard form again rather
            // than a second copy.
            _keyboardForm.Close();
            _keyboardForm.Open();
        }
        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            // The keyboard form is closed before the window; Window_Closing closes it again as
            // well.
            _keyboardForm.Close();
            this.Close();
        }
        //End Footer

        #region scale
        private static object OnCoerceScaleValue(DependencyObject o, object value)
        {
            // Static callback given to the dependency property; for a MainWindow it defers to the
            // instance coercion, and any other object gets the value back unchanged.
            MainWindow mainWindow = o as MainWindow;
            if (mainWindow != null)
                return mainWindow.OnCoerceScaleValue((double)value);
            else
                return value;
        }
        private static void OnScaleValueChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            MainWindow mainWindow = o as MainWindow;
            if (mainWindow != null)
                mainWindow.OnScaleValueChanged((double)e.OldValue, (double)e.NewValue);
        }
        /// <summary>
        /// NaN becomes a scale of 1, and any other value is held at no less than 0.1; for example
        /// 0.05 becomes 0.1 and 0.8 stays 0.8.
        /// </summary>
        protected virtual double OnCoerceScaleValue(double value)
        {
            if (double.IsNaN(value))
                return 1.0f;
            value = Math.Max(0.1, value);
            return value;
        }
        /// <summary>
        /// Empty hook that derived windows can override to react to a new scale.
        /// </summary>
        protected virtual void OnScaleValueChanged(double oldValue, double newValue)
        {
        }
        /// <summary>
        /// Scale factor kept as a dependency property so elements can bind to it; it starts at 1.0
        /// and passes through the coercion rules.
        /// </summary>
        public double ScaleValue
        {
            get { return (double)GetValue(ScaleValueProperty); }
            set { SetValue(ScaleValueProperty, value); }
        }
        /// <summary>
        /// Registers the change and coercion callbacks, so every assignment to ScaleValue is
        /// coerced before it is stored.
        /// </summary>
        public static readonly DependencyProperty ScaleValueProperty =
            DependencyProperty.Register("ScaleValue", typeof(double), typeof(MainWindow),
                new UIPropertyMetadata(1.0, new PropertyChangedCallback(OnScaleValueChanged), new CoerceValueCallback(OnCoerceScaleValue)));
        /// <summary>
        /// Fits the 1280 by 950 layout into the actual window using the smaller of the two ratios,
        /// so the content keeps its shape. Example: a window 1024 wide and 950 high gives 0.8 and
        /// 1.0, so the scale is 0.8.
        /// </summary>
        private void CalculateScale()
        {
            double yScale = ActualHeight / 950;
            double xScale = ActualWidth / 1280;
            double value = Math.Min(xScale, yScale);
            // The value is coerced through myMainWindow before assignment; the property's own
            // coercion applies the same floor when it is set.
            ScaleValue = (double)OnCoerceScaleValue(myMainWindow, value);
        }
        /// <summary>
        /// Recomputes the scale every time the main panel changes size.
        /// </summary>
        private void dpMain_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            CalculateScale();
        }
        #endregion
    }
}
