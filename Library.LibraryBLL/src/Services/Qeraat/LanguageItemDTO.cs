/*
 * Pairs a reference name with the value GetItemValue returns for it.
 */
namespace Library.LibraryBLL.Services.Qeraat
{
    class LanguageItemDTO
    {

        #region Properties (public)

        public string RefName { get; set; }

        public string Value { get; set; }

        #endregion
    }
}
