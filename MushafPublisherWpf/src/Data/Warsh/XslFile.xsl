<?xml version="1.0" encoding="utf-8"?>
<!-- A page of the mushaf as HTML: DocRoot/Page/Line/Word from DocumentQuran, one span per word
     (id WordId_<WordID>, the window reads the selected words by it), lines in order, right to left.
     The marks: HitAya the verse shown, HitWord the word shown, HitScope the export range,
     Highlight the search, AdvancedHighlight the advanced search. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" indent="no" />

  <xsl:template match="/DocRoot">
    <html dir="rtl">
      <head>
        <meta http-equiv="Content-Type" content="text/html; charset=utf-16" />
        <style type="text/css">
          body { margin: 0; cursor: default; }
          .Page { direction: rtl; text-align: center; padding: 8px; }
          .Header { font-family: 'Traditional Arabic'; font-size: 16pt; overflow: hidden; border-bottom: 1px solid #999999; }
          .Sura { float: right; }
          .Part { float: left; }
          .Line { font-size: 22pt; line-height: 1.9; }
          .Footer { font-family: 'Traditional Arabic'; font-size: 14pt; border-top: 1px solid #999999; }
          .HitAya { background-color: #FFF2B3; }
          .HitScope { background-color: #D6EBFF; }
          .Highlight { background-color: #C8F0C8; }
          .AdvancedHighlight { background-color: #FFD0D0; }
          .HitWord { background-color: #FFC04D; }
        </style>
      </head>
      <body oncontextmenu="return false;">
        <xsl:apply-templates select="Page" />
      </body>
    </html>
  </xsl:template>

  <xsl:template match="Page">
    <div class="Page">
      <div class="Header">
        <span class="Sura">سورة <xsl:value-of select="@SuraName" /></span>
        <span class="Part">الجزء <xsl:value-of select="@Part" /></span>
      </div>
      <xsl:apply-templates select="Line" />
      <div class="Footer"><xsl:value-of select="@Number" /></div>
    </div>
  </xsl:template>

  <xsl:template match="Line">
    <div class="Line">
      <xsl:apply-templates select="Word" />
    </div>
  </xsl:template>

  <xsl:template match="Word">
    <span id="WordId_{@WordID}" style="font-family:'{@FontFamily}';">
      <xsl:attribute name="class">
        <xsl:text>Word</xsl:text>
        <xsl:if test="@HitAya = 'True'"> HitAya</xsl:if>
        <xsl:if test="@HitScope = 'True'"> HitScope</xsl:if>
        <xsl:if test="@Highlight = 'True'"> Highlight</xsl:if>
        <xsl:if test="@AdvancedHighlight = 'True'"> AdvancedHighlight</xsl:if>
        <xsl:if test="@HitWord = 'True'"> HitWord</xsl:if>
      </xsl:attribute>
      <xsl:value-of select="@FontCode" />
    </span>
    <xsl:text> </xsl:text>
  </xsl:template>
</xsl:stylesheet>
