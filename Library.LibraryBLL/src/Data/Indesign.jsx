// Placed after the generated lines AddText("text", "font", size, bold, [r, g, b], "message 1", "message 2");
// the runs are appended in order to one text frame within the margins of the active page. With
// no open document the two messages are shown once instead.
function AddText(text, fontName, fontSize, isBold, color, message1, message2) {
    if (app.documents.length == 0) {
        if (!AddText.isTold) alert(message1 + "\r" + message2);
        AddText.isTold = true;
        return;
    }
    if (text == "") return;
    var doc = app.activeDocument;
    if (!AddText.frame) {
        var page = app.activeWindow.activePage;
        var b = page.bounds, m = page.marginPreferences;
        AddText.frame = page.textFrames.add({ geometricBounds: [b[0] + m.top, b[1] + m.left, b[2] - m.bottom, b[3] - m.right] });
    }
    var story = AddText.frame.parentStory;
    var start = story.characters.length;
    story.insertionPoints[-1].contents = text.replace(/\r\n/g, "\r");
    var run = story.characters.itemByRange(start, story.characters.length - 1);
    var name = "R=" + color[0] + " G=" + color[1] + " B=" + color[2];
    var fill = doc.colors.itemByName(name);
    if (!fill.isValid) fill = doc.colors.add({ name: name, model: ColorModel.PROCESS, space: ColorSpace.RGB, colorValue: color });
    try { run.appliedFont = fontName; } catch (e) {}
    try { run.fontStyle = isBold ? "Bold" : "Regular"; } catch (e) {}
    run.pointSize = fontSize;
    run.fillColor = fill;
    try { run.paragraphDirection = ParagraphDirectionOptions.RIGHT_TO_LEFT_DIRECTION; } catch (e) {}
}
