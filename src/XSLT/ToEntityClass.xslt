<?xml version="1.0" encoding="utf-8"?>
<!-- Entity XML (as GenerateControl.DataSerializer writes it) to a C# entity class;
     GenerateSourceCode fills in (namespace) and (filename). -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
	<xsl:output method="text" />
	<xsl:template match="Entity">using System;

namespace (namespace)
{
	/// &lt;summary&gt;
	/// (filename)
	/// &lt;/summary&gt;
	public class <xsl:value-of select="EntityTypeName" />
	{<xsl:apply-templates select="FieldsList/Field" />
	}
}
</xsl:template>
	<xsl:template match="Field">
		<xsl:variable name="type">
			<xsl:choose>
				<xsl:when test="DataType='integer'">int</xsl:when>
				<xsl:when test="DataType='bigint'">long</xsl:when>
				<xsl:when test="DataType='smallint'">short</xsl:when>
				<xsl:when test="DataType='numeric'">decimal</xsl:when>
				<xsl:when test="DataType='real'">float</xsl:when>
				<xsl:when test="DataType='double precision'">double</xsl:when>
				<xsl:when test="DataType='boolean'">bool</xsl:when>
				<xsl:when test="DataType='date' or starts-with(DataType,'timestamp')">DateTime</xsl:when>
				<xsl:when test="DataType='bytea'">byte[]</xsl:when>
				<xsl:otherwise>string</xsl:otherwise>
			</xsl:choose>
		</xsl:variable>
		<xsl:variable name="property" select="concat(translate(substring(Name,1,1),'abcdefghijklmnopqrstuvwxyz','ABCDEFGHIJKLMNOPQRSTUVWXYZ'),substring(Name,2))" />
		private <xsl:value-of select="$type" /> _<xsl:value-of select="Name" />;
		/// &lt;summary&gt;
		/// <xsl:value-of select="Remark" />
		/// &lt;/summary&gt;
		public <xsl:value-of select="$type" /><xsl:text> </xsl:text><xsl:value-of select="$property" />
		{
			get{return this._<xsl:value-of select="Name" />;}
			set{this._<xsl:value-of select="Name" />=value;}
		}
</xsl:template>
</xsl:stylesheet>
