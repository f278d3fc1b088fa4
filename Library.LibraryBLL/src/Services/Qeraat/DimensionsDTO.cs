/*
 * Carries window position and size, the Quran area's width and height, and a file name as plain
 * settable values.
 */
namespace Library.LibraryBLL.Services.Qeraat
{
    public class DimensionsDTO
    {

        #region Properties (public)

        public double App_Top { get; set; }

        public double App_Left { get; set; }

        public double App_Width { get; set; }

        public double App_Height { get; set; }

        public double Quran_Width { get; set; }

        public double Quran_Height { get; set; }

        public string File_Name { get; set; }

        #endregion
    }
}
