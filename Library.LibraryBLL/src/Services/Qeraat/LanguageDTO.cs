/*
 * Holds one language's id and name for the language list.
 */
namespace Library.LibraryBLL.Services.Qeraat
{
    public class LanguageDTO
    {

        #region Properties (public)

        public int ID { get; set; }

        public string Name { get; set; }

        #endregion
    }
}
