using System;
using System.Linq;
using ForeignMigratorCore;
using Xunit;

namespace LegacyPfWTransformer.Tests
{
	public class TransformerTests
	{
		IDumpTransformer transformer = new Transformer();

		[Fact]
		public void TakesFormatDumpsOf860ToPlesk95()
		{
			string format = "{944A0D9D-3A02-41d3-8DE8-15F9839A4CD7}";
			Assert.Contains(format, transformer.GetSupportedFormats());
			Assert.Contains(new Version("8.6.0"), transformer.GetSupportedVersion(format));
			Assert.Contains(new Version("9.5"), transformer.GetSupportedPleskVersions());
		}
	}
}
