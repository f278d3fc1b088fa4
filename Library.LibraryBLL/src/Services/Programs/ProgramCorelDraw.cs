/*
 * Sends a list of styled text pieces to a running CorelDraw instance over COM late binding and
 * appends them to a paragraph text shape. Export finds or creates the document and shape, then
 * merges consecutive items that share font name, size, boldness and colour into one run. Each run
 * goes to Write, which inserts it at the end of the story and styles it. Progress is reported per
 * item and completed only on success.
 */
using Library.LibraryBLL.Services.Qeraat;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net;

namespace Library.LibraryBLL.Services.Programs
{
    internal class ProgramCorelDraw : Program
    {
        internal ProgramCorelDraw(List<ExportDTO> exports) : base(exports)
        {
            // One progress step per export item, matching the ProgressChangedHandle(i) call in the
            // loop.
            ProgressMaximum = exports.Count;
        }

        public override bool Export()
        {
            dynamic application = GetApplication("CorelDraw.Application");
            if (application == null) return false;

            application.Visible = true;
            try
            {
                if (application.Documents.Count == 0)
                {
                    application.CreateDocument();
                }
                var document = application.ActiveDocument;
                var shape = document.ActiveShape();
                // The selected shape is reused only when its Type is 6; otherwise a new paragraph
                // text frame is made, inset one unit from each page edge.
                if (shape == null || shape.Type != 6)
                {
                    var page = document.ActivePage;
                    var layer = page.ActiveLayer;
                    shape = layer.CreateParagraphText(1, 1, page.SizeWidth() - 1, page.SizeHeight() - 1, "");
                }
                // Style state starts from the first item, so an empty list throws here and Export
                // returns false through the catch.
                var fontSize = _exports[0].Fontsize;
                var text = "";
                var fontName = _exports[0].FontName;
                var isFontBold = _exports[0].IsFontBold;
                var color = _exports[0].FontColor;
                var startIndex = 0;
                for (int i = 0; i < _exports.Count; i++)
                {
                    ProgressChangedHandle(i);
                    ExportDTO item = _exports[i];
                    // A run is flushed only when a style field changes. For example, "a" and "b"
                    // in Arial 12 followed by "c" in Times 12 write "ab" in Arial first, then "c"
                    // after the loop.
                    if (fontName != item.FontName || fontSize != item.Fontsize || isFontBold != item.IsFontBold || color != item.FontColor)
                    {
                        Write(shape, ref startIndex, text, fontName, fontSize, isFontBold, color);
                        text = "";
                        fontName = item.FontName;
                        fontSize = item.Fontsize;
                        isFontBold = item.IsFontBold;
                        color = item.FontColor;
                    }
                    text += item.Text;
                }
                // Flushes the last pending run.
                if (text.Length > 0)
                {
                    Write(shape, ref startIndex, text, fontName, fontSize, isFontBold, color);
                }
                ProgressCompletedHandle();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        void Write(dynamic shape, ref int startIndex, string text, string fontName, int fontSize, bool isFontBold, Color fontColor, params object[] parameters)
        {
            // Entities in the text are decoded before insertion, so "&amp;" is inserted as "&".
            var textToInsert = WebUtility.HtmlDecode(text);
            // InsertAfter appends to the story and returns the inserted range, so the style
            // settings below apply only to this run.
            var charRange = shape.Text.Story.InsertAfter(textToInsert);
            charRange.Font = fontName;
            charRange.Size = fontSize;
            charRange.Bold = isFontBold;
            charRange.Fill.UniformColor.RGBAssign(fontColor.R, fontColor.G, fontColor.B);
        }
    }
}
