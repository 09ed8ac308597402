<?xml version="1.0"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
	<xsl:template match="/accounts">
		<quick-info>
			<xsl:for-each select="client">
				<client login="{@name}">
					<xsl:for-each select="domain">
						<domain name="{@name}"/>
					</xsl:for-each>
				</client>
			</xsl:for-each>
		</quick-info>
	</xsl:template>
</xsl:stylesheet>
