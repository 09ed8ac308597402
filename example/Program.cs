// Does PMM's part: creates the transformer and a dump description, and calls the transformer.
using System;
using ForeignMigratorCore;

namespace LegacyPfWTransformer.Example
{
	class Program
	{
		static int Main(string[] args)
		{
			IDumpTransformer transformer = new Transformer();
			DumpDescription desc = new DumpDescription();

			switch (args.Length > 0 ? args[0] : "")
			{
				case "info":
					Console.WriteLine(transformer.TransformerDescription);
					foreach (string format in transformer.GetSupportedFormats())
						Console.WriteLine("Format {0}, dump versions: {1}", format, string.Join<Version>(", ", transformer.GetSupportedVersion(format)));
					Console.WriteLine("Target Plesk versions: {0}", string.Join<Version>(", ", transformer.GetSupportedPleskVersions()));
					return 0;
				default:
					Console.Error.WriteLine("Usage: info");
					return 2;
			}
		}
	}
}
