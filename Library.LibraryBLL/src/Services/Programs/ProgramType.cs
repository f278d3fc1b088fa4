/*
 * Program targets. Only MsWord and MsPowerPoint carry a Description attribute, which can be read
 * through reflection.
 */
using System.ComponentModel;
using Library.LibraryBLL.Services.Options;

namespace Library.LibraryBLL.Services.Programs
{
    public enum ProgramType
    {
        [Description("Mircosoft Word")]
        MsWord,
        Photoshop,
        Indesign,
        Illustrator,
        [Description("Mircosoft PowerPoint")]
        MsPowerPoint,
        CorelDraw,
    }
}
