// Placed after the generated lines AddText("text", "font", size, bold, [r, g, b], "layer name");
// each of which puts its text in a new text layer of that name in the active document.
function AddText(text, fontName, fontSize, isBold, color, layerName) {
    if (text == "") return;
    if (app.documents.length == 0) app.documents.add();
    var doc = app.activeDocument;
    var layer = doc.artLayers.add();
    layer.kind = LayerKind.TEXT;
    layer.name = layerName;
    var item = layer.textItem;
    item.kind = TextType.PARAGRAPHTEXT;
    item.position = [0, 0];
    item.width = doc.width;
    item.height = doc.height;
    item.justification = Justification.RIGHT;
    item.contents = text.replace(/\r\n/g, "\r");
    try { item.font = fontName; } catch (e) {}
    item.size = new UnitValue(fontSize, "pt");
    item.fauxBold = isBold;
    var fill = new SolidColor();
    fill.rgb.red = color[0];
    fill.rgb.green = color[1];
    fill.rgb.blue = color[2];
    item.color = fill;
}
