/*
 * Exports a list of styled text pieces into PowerPoint through COM late binding. Export attaches
 * to the application and reuses the active presentation and current slide, creating them if none
 * exist, then adds one full-width text box. Consecutive pieces that share font name, size, bold
 * flag and colour are joined and passed to Write as one formatted run. Afterwards SolveRtlProblem
 * tags every space and non-breaking space with a language ID, and progress is reported for each
 * piece.
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace Library.LibraryBLL.Services.Programs
{
    internal class ProgramMsPowerpoint : Program
    {
        internal ProgramMsPowerpoint(List<Qeraat.ExportDTO> exports) : base(exports)
        {
            // Progress reaches Count-1 inside the loop, and ProgressCompletedHandle closes it.
            ProgressMaximum = exports.Count;
        }

        public override bool Export()
        {
            dynamic ppt = GetApplication("Powerpoint.Application");
            if (ppt == null)
                return false;
            ppt.Visible = true;
            try
            {
                dynamic presentation;
                // Output goes into whichever presentation is open and, below, whichever slide the
                // user is viewing; new ones are made only when none exist.
                if (ppt.Presentations.Count != 0)
                    presentation = ppt.ActivePresentation;
                else
                    presentation = ppt.Presentations.Add();
                dynamic slide;
                if (presentation.Slides.Count != 0)
                    slide = ppt.ActiveWindow.View.Slide;
                else
                {
                    dynamic layout = presentation.SlideMaster.CustomLayouts[1];
                    slide = presentation.Slides.AddSlide(1, layout);
                }
                slide.Layout = 12;
                dynamic textBox = slide.Shapes.AddTextbox(1, 10, 10, presentation.PageSetup.SlideWidth - 20, presentation.PageSetup.SlideHeight - 2);
                textBox.TextEffect.Alignment = 2;
                textBox.TextFrame.TextRange.ParagraphFormat.LineRuleWithin = -1;
                textBox.TextFrame.TextRange.ParagraphFormat.SpaceWithin = 1.7f;
                textBox.TextFrame.TextRange.ParagraphFormat.TextDirection = 2;
                // Style state starts from the first piece, so the first iteration never flushes an
                // empty run; an empty list throws here and the catch returns false.
                bool isBold = _exports[0].IsFontBold;
                int size = _exports[0].Fontsize;
                string text = "";
                string fontName = _exports[0].FontName;
                System.Drawing.Color fontColor = _exports[0].FontColor;
                for (int i = 0; i < _exports.Count; i++)
                {
                    ProgressChangedHandle(i);
                    Qeraat.ExportDTO eachWord = _exports[i];
                    // A style change flushes the run built so far. Example: pieces A and B in
                    // Arial 12, then C in Arial 14: AB is written when C arrives, and C is written
                    // after the loop.
                    if (fontName != eachWord.FontName || size != eachWord.Fontsize || isBold != eachWord.IsFontBold || fontColor != eachWord.FontColor)
                    {
                        Write(textBox, text, fontName, size, isBold, fontColor);
                        text = "";
                        fontName = eachWord.FontName;
                        size = eachWord.Fontsize;
                        isBold = eachWord.IsFontBold;
                        fontColor = eachWord.FontColor;
                    }
                    text += eachWord.Text;
                }
                if (text.Length != 0)
                    Write(textBox, text, fontName, size, isBold, fontColor);
                SolveRtlProblem(textBox, " ");
                SolveRtlProblem(textBox, "\u00A0");
                ProgressCompletedHandle();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void SolveRtlProblem(dynamic textBox, string space)
        {
            int start = 0;
            dynamic pos = textBox.TextFrame.TextRange.Find(space);
            // The scan stops when there is no match or when Find returns a position before the
            // previous one, which ends it once the search comes back to earlier text.
            while (pos != null && pos.Start >= start)
            {
                pos.LanguageID = 1025;
                start = pos.Start;
                pos = textBox.TextFrame.TextRange.Find(space, start);
            }
        }
        private void Write(dynamic textBox, string text, string fontName, int fontSize, bool isFontBold, System.Drawing.Color fontColor, params object[] parameters)
        {
            string newText = WebUtility.HtmlDecode(text);
            // InsertAfter returns only the appended range, so the font settings below style this
            // run without touching earlier text.
            dynamic range = textBox.TextFrame.TextRange.InsertAfter(newText);
            range.Font.Name = fontName;
            range.Font.NameComplexScript = fontName;
            range.Font.Size = (float)fontSize;
            // Bold uses the COM convention of -1 for true.
            range.Font.Bold = isFontBold ? -1 : 0;
            range.Font.Color.RGB = Common.HelperMethods.ConvertColorToBgr(fontColor);
        }
    }
}
