/*
 * Drives Transformer through IDumpTransformer with xUnit. The tests cover supported formats and
 * versions, the XML conversion between native quick-info and the accounts list in both directions,
 * failures on bad input, and unpacking a zipped native dump. xUnit builds a new class instance for
 * each test, so every test starts with a fresh transformer and description. The MigratorConfig
 * directories are static, so the constructor sets them again for each instance, before any
 * transformer call.
 */
using System;
using System.IO;
using System.IO.Compression;
using ForeignMigratorCore;
using Xunit;

namespace LegacyPfWTransformer.Tests
{
	public class TransformerTests
	{
		const string c_header = "<?xml version=\"1.0\" encoding=\"utf-8\"?>";
		/// <summary>
		/// Climbs five directories from the test build output, such as
		/// tests/LegacyPfWTransformer.Tests/bin/Debug and a framework folder, to the repository
		/// root.
		/// </summary>
		static readonly string s_repositoryDir = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../.."));
		IDumpTransformer transformer = new Transformer();
		DumpDescription desc = new DumpDescription();

		public TransformerTests()
		{
			MigratorConfig.PMMInstallDir = Path.Combine(s_repositoryDir, "src/CreateMigrationDump");
			MigratorConfig.PleskBinDir = Path.Combine(s_repositoryDir, "stubs");
			desc.m_MigrationParameters = "";
			desc.m_SourcePlatformID = "LegacyPfWTransformer";
		}

		[Fact]
		public void TakesFormatDumpsOf860ToPlesk95()
		{
			string format = "{944A0D9D-3A02-41d3-8DE8-15F9839A4CD7}";
			Assert.Contains(format, transformer.GetSupportedFormats());
			Assert.Contains(new Version("8.6.0"), transformer.GetSupportedVersion(format));
			Assert.Contains(new Version("9.5"), transformer.GetSupportedPleskVersions());
		}

		[Fact]
		public void GetAccountsInfoListsEveryClientWithItsDomains()
		{
			desc.m_NativeQuickInfo = "<quick-info><client login=\"jdoe\"><domain name=\"a.com\"/><domain name=\"b.com\"/></client><client login=\"ann\"/></quick-info>";
			// Each login attribute comes back as name, and the client without domains stays an
			// empty element. The output is prefixed with the utf-8 declaration and writes
			// self-closing tags with a space before the slash.
			Assert.Equal(c_header + "<accounts><client name=\"jdoe\"><domain name=\"a.com\" /><domain name=\"b.com\" /></client><client name=\"ann\" /></accounts>",
				transformer.GetAccountsInfo(desc));
		}

		[Fact]
		public void AccountsInfoToNativeFormatGivesBackQuickInfo()
		{
			desc.m_AccountsInfo = "<accounts><client name=\"jdoe\"><domain name=\"a.com\"/></client></accounts>";
			Assert.Equal(c_header + "<quick-info><client login=\"jdoe\"><domain name=\"a.com\" /></client></quick-info>",
				transformer.AccountsInfoToNativeFormat(desc));
		}

		[Fact]
		public void AccountsTransformsFailOnMissingInputUnknownPlatformAndBrokenXml()
		{
			// The order of these checks matters. At first desc has no AccountsInfo, so the second
			// call throws ArgumentNullException. Broken XML is then wrapped as MigratorException.
			// The last call keeps the broken XML yet expects FileNotFoundException, so the
			// platform ID is checked before the XML is parsed.
			Assert.Throws<ArgumentNullException>(() => transformer.GetAccountsInfo(null));
			Assert.Throws<ArgumentNullException>(() => transformer.AccountsInfoToNativeFormat(desc));
			desc.m_AccountsInfo = "<accounts";
			Assert.Throws<MigratorException>(() => transformer.AccountsInfoToNativeFormat(desc));
			desc.m_SourcePlatformID = "UnknownPlatform";
			Assert.Throws<FileNotFoundException>(() => transformer.AccountsInfoToNativeFormat(desc));
		}

		[Fact]
		public void TransformDumpUnpacksTheNativeDump()
		{
			desc.m_LocalNativeDumpDirectory = Directory.CreateTempSubdirectory().FullName;
			desc.m_LocalTransformedDumpDirectory = Path.Combine(desc.m_LocalNativeDumpDirectory, "transformed");
			string content = Path.Combine(desc.m_LocalNativeDumpDirectory, "content");
			Directory.CreateDirectory(content);
			File.WriteAllText(Path.Combine(content, "dump.xml"), "<dump/>");
			File.WriteAllText(Path.Combine(content, "files.txt"), "files");
			// CreateFromDirectory leaves out the content folder itself, so dump.xml and files.txt
			// sit at the archive root. They are expected directly under the transformed directory.
			ZipFile.CreateFromDirectory(content, Path.Combine(desc.m_LocalNativeDumpDirectory, "psaDump.zip"));

			transformer.TransformDump(desc);

			Assert.Equal("<dump/>", File.ReadAllText(Path.Combine(desc.m_LocalTransformedDumpDirectory, "dump.xml")));
			Assert.Equal("files", File.ReadAllText(Path.Combine(desc.m_LocalTransformedDumpDirectory, "files.txt")));
		}

		[Fact]
		public void TransformDumpFailsWithoutNativeDump()
		{
			// The repository root serves as a native directory without psaDump.zip, and for that
			// case an ApplicationException is expected.
			desc.m_LocalNativeDumpDirectory = s_repositoryDir;
			Assert.Throws<ApplicationException>(() => transformer.TransformDump(desc));
		}
	}
}
