/*
 * Holds a Qera's id and name.
 */
namespace Library.LibraryBLL.Services.Qeraat
{
    public class QeraDTO
    {

        #region Properties (public)

        public int ID { get; set; }

        public string Name { get; set; }

        #endregion
    }
}
