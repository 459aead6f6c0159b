<?xml version="1.0" encoding="utf-8"?>
<!-- Renders an oval_results document as an HTML page: generator, definition results, test results. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
                xmlns:res="http://oval.mitre.org/XMLSchema/oval-results-5"
                xmlns:def="http://oval.mitre.org/XMLSchema/oval-definitions-5"
                xmlns:oval="http://oval.mitre.org/XMLSchema/oval-common-5"
                exclude-result-prefixes="res def oval">
  <xsl:output method="html" indent="yes" encoding="utf-8"/>
  <xsl:key name="definition" match="def:definition" use="@id"/>

  <xsl:template match="/res:oval_results">
    <html>
      <head>
        <title>OVAL Results</title>
        <style>
          table { border-collapse: collapse; margin-bottom: 1em; }
          th, td { border: 1px solid #999; padding: 2px 6px; text-align: left; }
          th { background: #ddd; }
        </style>
      </head>
      <body>
        <h1>OVAL Results</h1>
        <p>
          <xsl:value-of select="res:generator/oval:product_name"/>
          <xsl:text> </xsl:text><xsl:value-of select="res:generator/oval:product_version"/>
          <xsl:text>, schema </xsl:text><xsl:value-of select="res:generator/oval:schema_version"/>
          <xsl:text>, </xsl:text><xsl:value-of select="res:generator/oval:timestamp"/>
        </p>
        <xsl:for-each select="res:results/res:system">
          <h2>Definitions</h2>
          <table>
            <tr><th>ID</th><th>Class</th><th>Title</th><th>Result</th></tr>
            <xsl:for-each select="res:definitions/res:definition">
              <xsl:variable name="source" select="key('definition', @definition_id)"/>
              <tr>
                <td><xsl:value-of select="@definition_id"/></td>
                <td><xsl:value-of select="$source/@class"/></td>
                <td><xsl:value-of select="$source/def:metadata/def:title"/></td>
                <td><xsl:value-of select="@result"/></td>
              </tr>
            </xsl:for-each>
          </table>
          <h2>Tests</h2>
          <table>
            <tr><th>ID</th><th>Check existence</th><th>Check</th><th>Result</th></tr>
            <xsl:for-each select="res:tests/res:test">
              <tr>
                <td><xsl:value-of select="@test_id"/></td>
                <td><xsl:value-of select="@check_existence"/></td>
                <td><xsl:value-of select="@check"/></td>
                <td><xsl:value-of select="@result"/></td>
              </tr>
            </xsl:for-each>
          </table>
        </xsl:for-each>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
