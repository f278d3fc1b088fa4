/*
 * Holds a language's id, name, code and text direction, cached by id in LanguagesService.
 */
namespace Library.LibraryBLL.Services.Qeraat
{
    class LanguageFullDTO
    {

        #region Properties (public)

        public int ID { get; set; }

        public string Name { get; set; }

        public string Code { get; set; }

        public bool IsRightToLeft { get; set; }

        #endregion
    }
}
