<?xml version="1.0"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" />
  <xsl:template match="/weather">
    <div>
      <b><xsl:value-of select="place" /></b><br />
      <xsl:value-of select="temperature" />&#176;F, <xsl:value-of select="conditions" />
    </div>
  </xsl:template>
</xsl:stylesheet>
