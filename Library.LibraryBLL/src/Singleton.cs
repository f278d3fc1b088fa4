using Library.DAL;
using Library.LibraryBLL.Services.Options;
using Library.LibraryBLL.Services.Qeraat;
using System;
using System.IO;
using System.Xml;

namespace Library.LibraryBLL
{
    /// <summary>
    /// The program's services over the database and the settings file Data/Settings.xml beside the
    /// program; each service is created on first use.
    /// </summary>
    public class Singleton
    {
        #region Variables

        private static Singleton _instance = null;

        private string _baseDirectory;
        private XmlDocument _settings;
        private IDatabase _db;

        private LanguagesService _languages = null;
        private OptionsService _options = null;
        private DimensionsService _dimensions = null;
        private QeraatService _qeraat = null;

        #endregion

        #region Constructors

        /// <summary>
        /// Reads the settings and opens the database, making it from its script when it is missing.
        /// </summary>
        private Singleton()
        {
            _baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            _settings = new XmlDocument();
            _settings.Load(Path.Combine(_baseDirectory, "Data", "Settings.xml"));

            XmlNode xnDatabase = _settings.SelectSingleNode("Settings/Database");
            _db = OpenDatabase(Path.Combine(_baseDirectory, xnDatabase.Attributes["File"].Value), Path.Combine(_baseDirectory, xnDatabase.Attributes["Script"].Value));
        }

        #endregion

        #region Properties (public)

        public static Singleton Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new Singleton();
                return _instance;
            }
        }

        public LanguagesService Languages
        {
            get
            {
                if (_languages == null)
                    _languages = new LanguagesService(_db, _settings.SelectSingleNode("Settings/Languages"));
                return _languages;
            }
        }

        /// <summary>
        /// The options file of the current language; the path keeps its "param1" for the service.
        /// </summary>
        public OptionsService Options
        {
            get
            {
                if (_options == null)
                    _options = new OptionsService(Path.Combine(_baseDirectory, _settings.SelectSingleNode("Settings/Options").Attributes["File"].Value), Languages.LangugaeCode);
                return _options;
            }
        }

        public DimensionsService Dimensions
        {
            get
            {
                if (_dimensions == null)
                    _dimensions = new DimensionsService(_db, _settings.SelectSingleNode("Settings/Dimensions"));
                return _dimensions;
            }
        }

        public QeraatService Qeraat
        {
            get
            {
                if (_qeraat == null)
                    _qeraat = new QeraatService(_db, _settings.SelectSingleNode("Settings/Qeraat"), Dimensions.Dimensions);
                return _qeraat;
            }
        }

        #endregion

        #region Methods (static)

        /// <summary>
        /// Opens the SQLite database file (version 3); when the file is missing it is made by
        /// running the whole script file against it.
        /// </summary>
        internal static IDatabase OpenDatabase(string databaseFile, string scriptFile)
        {
            bool isMissing = !File.Exists(databaseFile);
            IDatabase db = new DatabaseSQLite(Path.GetFullPath(databaseFile), 3);
            if (isMissing)
                db.ExecuteNonQuery(File.ReadAllText(scriptFile));
            return db;
        }

        #endregion
    }
}
