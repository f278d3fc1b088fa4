/*
 * Holds per-Qera settings: the page, sura and word table names, the word index column, a Unicode
 * font name, a preview word range, a display images path, and XSL content alongside an
 * XslCompiledTransform.
 */
using System.Xml.Xsl;

namespace Library.LibraryBLL.Services.Qeraat
{
    class QeraFullDTO
    {

        #region Properties (public)

        public int ID { get; set; }

        public string Name { get; set; }

        public string PageTableName { get; set; }

        public string SuraTableName { get; set; }

        public string WordTableName { get; set; }

        public string WordInxColumnName { get; set; }

        public string UnicodeFontName { get; set; }

        public int PreviewWordFrom { get; set; }

        public int PreviewWordTo { get; set; }

        public string DisplayImagesPath { get; set; }

        public string DisplayXslContent { get; set; }

        public XslCompiledTransform XslTransform { get; set; }

        #endregion
    }
}
