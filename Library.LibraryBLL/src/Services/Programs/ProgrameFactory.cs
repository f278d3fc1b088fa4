/*
 * Chooses the exporter, a subclass of Program, for a ProgramType and builds it over the caller's
 * list of text runs. Each handled member maps to exactly one subclass, and all of them take the
 * same list.
 */
using System;
using System.Collections.Generic;
using Library.LibraryBLL.Services.Qeraat;

namespace Library.LibraryBLL.Services.Programs
{
    internal static class ProgrameFactory
    {
        /// <summary>
        /// The exporter for the chosen program, over the given text runs.
        /// </summary>
        internal static Program Get(ProgramType program, List<ExportDTO> exports)
        {
            switch (program)
            {
                case ProgramType.MsWord:
                    return new ProgramMsWord(exports);
                case ProgramType.MsPowerPoint:
                    return new ProgramMsPowerpoint(exports);
                case ProgramType.Photoshop:
                    return new ProgramPhotoshop(exports);
                case ProgramType.Illustrator:
                    return new ProgramIllustrator(exports);
                case ProgramType.Indesign:
                    return new ProgramIndesign(exports);
                case ProgramType.CorelDraw:
                    return new ProgramCorelDraw(exports);
                default:
                    // Any ProgramType value without a case here, such as an integer cast to the
                    // enum, ends in NotImplementedException rather than a null result, so callers
                    // get either an exporter or an exception.
                    throw new NotImplementedException();
            }
        }
    }
}
