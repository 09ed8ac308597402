// Does PMM's part: creates the transformer and a dump description, and calls the transformer.
using System;
using System.IO;
using ForeignMigratorCore;

namespace LegacyPfWTransformer.Example
{
	class Program
	{
		/// <summary>
		/// The first argument picks the command. The method returns 0 on success and 2 for a
		/// missing or unknown command. It returns 1 when any step throws, and then prints only the
		/// exception message to standard error.
		/// </summary>
		static int Main(string[] args)
		{
			IDumpTransformer transformer = new Transformer();
			DumpDescription desc = new DumpDescription();
			desc.m_MigrationParameters = "";
			// The tests expect an unknown platform ID to make AccountsInfoToNativeFormat throw
			// FileNotFoundException, so this value has to name an existing platform.
			desc.m_SourcePlatformID = "LegacyPfWTransformer";

			try
			{
				// With no arguments the empty string falls through to the usage message instead of
				// indexing past the end of args.
				switch (args.Length > 0 ? args[0] : "")
				{
					case "info":
						Console.WriteLine(transformer.TransformerDescription);
						foreach (string format in transformer.GetSupportedFormats())
							Console.WriteLine("Format {0}, dump versions: {1}", format, string.Join<Version>(", ", transformer.GetSupportedVersion(format)));
						Console.WriteLine("Target Plesk versions: {0}", string.Join<Version>(", ", transformer.GetSupportedPleskVersions()));
						return 0;
					case "accounts":
						// A command given without its FILE argument throws
						// IndexOutOfRangeException here. The catch below reports that with exit
						// code 1, not the usage message with code 2.
						desc.m_NativeQuickInfo = File.ReadAllText(args[1]);
						Console.WriteLine(transformer.GetAccountsInfo(desc));
						return 0;
					case "native":
						desc.m_AccountsInfo = File.ReadAllText(args[1]);
						Console.WriteLine(transformer.AccountsInfoToNativeFormat(desc));
						return 0;
					case "transform":
						desc.m_LocalNativeDumpDirectory = args[1];
						desc.m_LocalTransformedDumpDirectory = args[2];
						transformer.TransformDump(desc);
						return 0;
					default:
						Console.Error.WriteLine("Usage: info | accounts FILE | native FILE | transform NATIVE_DIR TRANSFORMED_DIR");
						return 2;
				}
			}
			catch (Exception e)
			{
				Console.Error.WriteLine(e.Message);
				return 1;
			}
		}
	}
}
