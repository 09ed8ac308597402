/*
 * Converts dumps from older Plesk for Windows releases. Account information is turned from XML
 * into XML in memory, through XSLT stylesheets kept in the source platform's directory:
 * GetAccountsInfo and AccountsInfoToNativeFormat each pick a versioned stylesheet name via
 * getVersionedXslFilename and hand it to doTransformInMemory. TransformDump works separately. It
 * runs an external converter on psaDump.zip in the native dump directory, waits for it to finish,
 * and writes the result into the transformed dump directory. The static arrays only feed the Get*
 * methods that report supported formats and versions.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Xsl;
using ForeignMigratorCore;
using ForeignMigratorCore.Logger;

namespace LegacyPfWTransformer
{
    public class Transformer : IDumpTransformer
    {
        private const string c_converterExecutableFilename = "pre9-backup-convert.exe";
		private const string c_converterMigrationHookExecutableFilename = "pre9-backup-convert-migration-hook.exe";
		/// <summary>
		/// Placeholders: {0} is the source zip, {1} the destination directory, {2} the hook
		/// executable and {3} the dump directory. $source$ and $destination$ are not touched by
		/// string.Format and reach the converter as literal text. The escaped quotes nest the
		/// hook's own quoted arguments inside the quoted --hook value.
		/// </summary>
		private const string c_converterArgumentsTemplate = 
			@"--source=""{0}"" --destination=""{1}"" --exclude-server --hook=""\""{2}\"" --dump-xml=\""$source$\"" --result-xml=\""$destination$\"" --dump-directory=\""{3}\""""";

        public string TransformerDescription
        {
			get { return "Transformer of Plesk for Windows 8.6 or below dumps"; }
        }

        public Version[] GetSupportedPleskVersions()
        {
            return s_supportedPleskVersion;
        }

        public string[] GetSupportedFormats()
        {
            return s_supportedFormat;
        }

        /// <summary>
        /// formatId is ignored, so every format gets the same version list.
        /// </summary>
        public Version[] GetSupportedVersion(string formatId)
        {
            return s_supportedVersion;
        }

        /// <summary>
        /// m_MigrationParameters is checked even though it is not used here. Errors are logged and
        /// rethrown with throw; so the original stack trace is kept.
        /// </summary>
        public string GetAccountsInfo(DumpDescription desc)
        {
            if (desc == null)
                throw new ArgumentNullException("desc");

            if (desc.m_MigrationParameters == null)
                throw new ArgumentNullException("desc.m_MigrationParameters");

            if (desc.m_NativeQuickInfo == null)
                throw new ArgumentNullException("desc.m_NativeQuickInfo");

            try
            {
				string platformDir = MigratorPlatformsManager.GetPlatformDirectoryByID(desc.m_SourcePlatformID);
				string accountsXslFilePath = Path.Combine(platformDir, getVersionedXslFilename("accounts.xsl"));

				return doTransformInMemory(accountsXslFilePath, desc.m_NativeQuickInfo);
            }
            catch (Exception e)
            {
                Logger.Error("Unable to transform account info", e);
                throw;
            }
        }

		/// <summary>
		/// Reverse of GetAccountsInfo: it runs m_AccountsInfo through native_accounts90.xsl instead
		/// of running m_NativeQuickInfo through accounts90.xsl.
		/// </summary>
		public string AccountsInfoToNativeFormat(DumpDescription desc)
        {
			if (desc == null)
				throw new ArgumentNullException("desc");

			if (desc.m_MigrationParameters == null)
				throw new ArgumentNullException("desc.m_MigrationParameters");

			if (desc.m_AccountsInfo == null)
				throw new ArgumentNullException("desc.m_AccountsInfo");

			try
			{
				string platformDir = MigratorPlatformsManager.GetPlatformDirectoryByID(desc.m_SourcePlatformID);
				string accountsXslFilePath = Path.Combine(platformDir, getVersionedXslFilename("native_accounts.xsl"));

				return doTransformInMemory(accountsXslFilePath, desc.m_AccountsInfo);
			}
			catch (Exception e)
			{
				Logger.Error("Unable to transform account info", e);
				throw;
			}
        }

        public void TransformDump(DumpDescription desc)
        {
			string backupXmlFilePath = Path.Combine(desc.m_LocalNativeDumpDirectory, "psaDump.zip");

            // {3} is the parent of the native dump directory, not the directory itself.
            string convertArgs = 
				string.Format(c_converterArgumentsTemplate, 
				backupXmlFilePath, 
				desc.m_LocalTransformedDumpDirectory,
				Path.Combine(MigratorConfig.PMMInstallDir, c_converterMigrationHookExecutableFilename),
				Path.GetDirectoryName(desc.m_LocalNativeDumpDirectory)			  // directory with additional files from pmm2
				);

            Logger.Debug("Starting convertor with args", convertArgs);

            string stdOut;
            string stdErr;
            int retCode;

            ProcessHelper.SyncExecuteSlientCommand(
				Path.Combine(MigratorConfig.PleskBinDir, c_converterExecutableFilename),
				convertArgs,
				out retCode,
				out stdOut,
				out stdErr
				);
			// stdout is logged before the exit code is checked, so the converter's output is also
			// available when the conversion failed.
			Logger.Debug("Converter stdout", stdOut);

            if (retCode != 0)
                throw new ApplicationException("Unbale to convert dump to Plesk 9 format");
        }

        #region Helper methods

        /// <summary>
        /// The argument and file checks sit outside the try block, so they throw their own
        /// exception types. Any failure while loading or transforming is wrapped in a
        /// MigratorException whose message includes the stylesheet path and the whole source XML.
        /// </summary>
        private string doTransformInMemory(string xslDoc, string xmlSrc)
        {
            if (xslDoc == null)
                throw new ArgumentNullException("xslDoc");

            if (!FileUtils.IsFileExists(xslDoc))
                throw new FileNotFoundException("File with XSLT transformation not found", xslDoc);

            if (xmlSrc == null)
                throw new ArgumentNullException("xmlSrc");

            try
            {
                XslCompiledTransform xslt = new XslCompiledTransform();
                xslt.Load(xslDoc);

                using (MemoryStream ms = new MemoryStream())
                {
					XmlWriterSettings xws = new XmlWriterSettings();
					// Using UTF8Encoding(false) keeps a byte order mark out of the stream, so the
					// decoded string does not start with U+FEFF.
					xws.Encoding = new UTF8Encoding(false);
					
					using (XmlWriter xw = XmlWriter.Create(ms, xws))
                    {
                        using (StringReader strReader = new StringReader(xmlSrc))
                        {
                            using (XmlReader xr = XmlReader.Create(strReader))
                            {
                                xslt.Transform(xr, xw);
                                // The flush pushes the writer's buffered output into ms before
                                // ToArray reads it; without it the result could be cut short.
                                xw.Flush();

								return Encoding.UTF8.GetString(ms.ToArray());
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw new MigratorException(String.Format("Transform::DoTransformInMemory error. xslDoc=({0}), xmlSrc=({1})", xslDoc, xmlSrc), e);
            }
        }

		/// <summary>
		/// Example: "accounts.xsl" becomes "accounts" + "90" + ".xsl", which is "accounts90.xsl".
		/// </summary>
		private string getVersionedXslFilename(string baseFilename)
		{
			return Path.GetFileNameWithoutExtension(baseFilename) + s_xslFileVersion + Path.GetExtension(baseFilename);
		}
        
        #endregion

        #region Static fields

        static readonly string[] s_supportedFormat = { "{944A0D9D-3A02-41d3-8DE8-15F9839A4CD7}" };
        static readonly Version[] s_supportedPleskVersion = { 
            new Version("9.0"), 
            new Version("9.2"), 
			new Version("9.3"),
            new Version("9.5")
        };

        /// <summary>
        /// Version("8.0") and Version("8.0.0") are not equal, because the first has Build -1 and
        /// the second Build 0. That is why both forms are listed.
        /// </summary>
        static readonly Version[] s_supportedVersion = {
            new Version("7.5"), new Version("7.5.6"),
            new Version("7.6"), new Version("7.6.1"),
            new Version("8.0"), new Version("8.0.0"),
            new Version("8.1"), new Version("8.1.0"),
            new Version("8.1.1"),
            new Version("8.2.0"),
            new Version("8.3.0"),
            new Version("8.4.0"),
            new Version("8.6.0"),
        };

		/// <summary>
		/// Changing this value changes the filenames looked up for both stylesheets.
		/// </summary>
		static readonly string s_xslFileVersion = "90"; // Version sensitive files:
														// accounts.xsl, native_accounts.xsl

        #endregion
    }
}
