<?xml version="1.0" encoding="utf-8"?>
<!-- Writes a DataFileHeader as the header lines of a CSV data file, in the order the data serializers read them back:
     file type, description, comment, "instrument version,model", "options,file format version". -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="text"/>
  <xsl:template match="/DataFileHeader">
    <xsl:value-of select="FileType"/><xsl:text>&#10;</xsl:text>
    <xsl:value-of select="Description"/><xsl:text>&#10;</xsl:text>
    <xsl:value-of select="Comment"/><xsl:text>&#10;</xsl:text>
    <xsl:value-of select="InstrumentVersion"/>,<xsl:value-of select="ModelNumber"/><xsl:text>&#10;</xsl:text>
    <xsl:value-of select="OptionList"/>,<xsl:value-of select="FileFormatVersion"/><xsl:text>&#10;</xsl:text>
  </xsl:template>
</xsl:stylesheet>
