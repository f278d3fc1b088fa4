/*
 * Exports the items to Photoshop by writing a temporary script file, made of generated commands
 * followed by an embedded JSX resource, and asking the running or newly created Photoshop to
 * execute it. GetCommands walks the items in order, gathering Words, Prackets, Waqf and HezbSagda
 * items into page blocks with one command each, while Introduction and Takhreej items get commands
 * of their own. Export reports progress 1 once Photoshop is obtained, and completion only after
 * the script has run.
 */
using Library.LibraryBLL.Services.Qeraat;
using Microsoft.CSharp.RuntimeBinder;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;

namespace Library.LibraryBLL.Services.Programs
{
    class ProgramPhotoshop : Program
    {
        #region Constructors

        internal ProgramPhotoshop(List<ExportDTO> exports) : base(exports)
        {
            ProgressMaximum = 2;
        }

        #endregion

        #region Methods (private / internal)

        private string GetCommands()
        {
            string commands = "";
            // The block state is seeded from the first item, so the list must not be empty; size,
            // boldness and colour are never reassigned, so every page block uses the first item's
            // values.
            bool fi_IsBold = _exports[0].IsFontBold;
            int fi_FontSize = _exports[0].Fontsize;
            int fi_PageNum = _exports[0].PageNum;
            int fi_LineNum = _exports[0].LineNum;
            string fi_Text = "";
            string fi_FontName = _exports[0].FontName;
            Color fi_FontColor = _exports[0].FontColor;
            for (int i = 0; i < _exports.Count; i++)
            {
                var expInfo = _exports[i];
                switch (expInfo.Type)
                {
                    case ExportType.Introduction:
                        commands += GetCommand(expInfo.Text.Trim(), expInfo.FontName, expInfo.Fontsize, expInfo.IsFontBold, expInfo.FontColor, "\"Quran Begining\"");
                        // Reads the next item's font, so an Introduction cannot be the last item.
                        fi_FontName = _exports[i + 1].FontName;
                        break;
                    case ExportType.Prackets:
                    case ExportType.Words:
                    case ExportType.Waqf:
                    case ExportType.HezbSagda:
                        // A change of font or page closes the current block under its page's label
                        // and starts a new one.
                        if (fi_FontName != expInfo.FontName || fi_PageNum != expInfo.PageNum)
                        {
                            commands += GetCommand(fi_Text, fi_FontName, fi_FontSize, fi_IsBold, fi_FontColor, "\"Quran Page " + fi_PageNum + "\"");
                            fi_Text = "";
                            fi_FontName = expInfo.FontName;
                            fi_PageNum = expInfo.PageNum;
                        }
                        if (fi_LineNum != expInfo.LineNum)
                        {
                            fi_Text += @"\r\n" + expInfo.Text;
                            fi_LineNum = expInfo.LineNum;
                        }
                        else
                        {
                            fi_Text += expInfo.Text;
                        }
                        break;
                    case ExportType.Takhreej:
                        // Flushes the pending page text even when it is empty, then emits the
                        // Takhreej text as a separate block; font and page state carry over.
                        commands += GetCommand(fi_Text, fi_FontName, fi_FontSize, fi_IsBold, fi_FontColor, "\"Quran Page " + fi_PageNum + "\"");
                        fi_Text = "";
                        commands += GetCommand(expInfo.Text.Trim(), expInfo.FontName, expInfo.Fontsize, expInfo.IsFontBold, expInfo.FontColor, "\"Quran Takhreej\"");
                        break;
                    default:
                        // Export catches this and returns false.
                        throw new NotImplementedException();
                }

            }
            // Final flush, skipped only when no text is pending.
            if (fi_Text.Length != 0)
                commands += GetCommand(fi_Text, fi_FontName, fi_FontSize, fi_IsBold, fi_FontColor, "\"Quran Page " + fi_PageNum + "\"");
            return commands;
        }

        public override bool Export()
        {
            dynamic photoshop = GetApplication("Photoshop.Application");
            if (photoshop == null) return false;
            ProgressChangedHandle(1);

            string tempFileName = Path.GetTempFileName();


            try
            {

                var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Library.LibraryBLL.Data.Photoshop.jsx");
                string code;
                using (var reader = new StreamReader(stream)) code = reader.ReadToEnd();
                File.WriteAllText(tempFileName, GetCommands() + code);
                photoshop.DoJavaScriptFile(tempFileName, null, null);
                File.Delete(tempFileName);
                ProgressCompletedHandle();
                return true;
            }
            catch (Exception)
            {
                // Any failure, including a missing resource stream, deletes the temp file and
                // returns false without raising completion.
                File.Delete(tempFileName);
                return false;
            }
        }

        #endregion

    }
}
