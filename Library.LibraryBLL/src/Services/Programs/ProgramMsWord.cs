/*
 * Inserts HTML from the base class into Word at the current selection. Word is made visible, and a
 * document is added if none is open.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Library.LibraryBLL.Services.Qeraat;

namespace Library.LibraryBLL.Services.Programs
{
    public class ProgramMsWord : Program
    {
        internal ProgramMsWord(List<ExportDTO> exports) : base(exports)
        {
            ProgressMaximum = 2;
        }

        public override bool Export()
        {
            dynamic application = GetApplication("Word.Application");
            // Without an application object the export returns false.
            if (application == null)
                return false;

            application.Visible = true;
            if (application.Documents.Count <= 0)
                application.Documents.Add();

            // Marks step 1 of the two set in the constructor.
            ProgressChangedHandle(1);

            var filename = Path.GetTempFileName();
            // Non-breaking space entities become plain spaces before the HTML is written as
            // UTF-16.
            File.WriteAllText(filename, GetHtml().Replace("&#160;", " "), Encoding.Unicode);

            // The HTML is inserted at the current selection. The temp file is deleted once
            // InsertFile returns or fails.
            try { application.Selection.Range.InsertFile(filename); }
            finally { File.Delete(filename); }

            ProgressCompletedHandle();
            return true;
        }
    }
}
