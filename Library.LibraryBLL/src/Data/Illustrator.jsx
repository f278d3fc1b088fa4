// Placed after the generated lines AddText("text", "font", size, bold, [r, g, b], "message 1", "message 2");
// the runs are appended in order to one area text frame over the active artboard. With no open
// document the two messages are shown once instead.
function AddText(text, fontName, fontSize, isBold, color, message1, message2) {
    if (app.documents.length == 0) {
        if (!AddText.isTold) alert(message1 + "\r" + message2);
        AddText.isTold = true;
        return;
    }
    if (text == "") return;
    var doc = app.activeDocument;
    if (!AddText.frame) {
        var r = doc.artboards[doc.artboards.getActiveArtboardIndex()].artboardRect;
        AddText.frame = doc.textFrames.areaText(doc.pathItems.rectangle(r[1], r[0], r[2] - r[0], r[1] - r[3]));
    }
    var points = AddText.frame.insertionPoints;
    var run = points[points.length - 1].characters.add(text.replace(/\r\n/g, "\r"));
    var fill = new RGBColor();
    fill.red = color[0];
    fill.green = color[1];
    fill.blue = color[2];
    try { run.characterAttributes.textFont = app.textFonts.getByName(fontName); } catch (e) {}
    run.characterAttributes.size = fontSize;
    run.characterAttributes.fillColor = fill;
    // Illustrator has no faux bold: a stroke of the text's colour thickens it instead.
    run.characterAttributes.strokeColor = isBold ? fill : new NoColor();
    run.characterAttributes.strokeWeight = isBold ? fontSize / 30 : 0;
    run.paragraphAttributes.justification = Justification.RIGHT;
}
