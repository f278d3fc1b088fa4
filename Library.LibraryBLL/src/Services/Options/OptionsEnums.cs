/*
 * Option enums: Prackets has None plus sixteen numbered members, TakhreejLine has three, QuranFont
 * has two.
 */
namespace Library.LibraryBLL.Services.Options
{
    public enum Prackets
    {
        /// <summary>
        /// Pinned to 0, so Pracket1 through Pracket16 take the values 1 to 16.
        /// </summary>
        None = 0,
        Pracket1,
        Pracket2,
        Pracket3,
        Pracket4,
        Pracket5,
        Pracket6,
        Pracket7,
        Pracket8,
        Pracket9,
        Pracket10,
        Pracket11,
        Pracket12,
        Pracket13,
        Pracket14,
        Pracket15,
        Pracket16,
    }

    public enum TakhreejLine
    {
        None,
        Same, 
        New
    }

    public enum QuranFont
    {
        Normal,
        Unicode
    }
}
