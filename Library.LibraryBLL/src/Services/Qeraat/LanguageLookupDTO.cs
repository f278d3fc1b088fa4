/*
 * Pairs an item id with a value; LanguagesService maps sura ids to names with it.
 */
namespace Library.LibraryBLL.Services.Qeraat
{
    class LanguageLookupDTO
    {

        #region Properties (public)

        public int ItemId { get; set; }

        public string Value { get; set; }

        #endregion
    }
}
