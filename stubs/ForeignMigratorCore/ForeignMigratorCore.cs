// Stand-in for Plesk Migration Manager's (PMM's) ForeignMigratorCore library, the host of this plug-in:
// only what LegacyPfWTransformer calls.
using System;
using System.Diagnostics;
using System.IO;

namespace ForeignMigratorCore
{
	public interface IDumpTransformer
	{
		string TransformerDescription { get; }
		Version[] GetSupportedPleskVersions();
		string[] GetSupportedFormats();
		Version[] GetSupportedVersion(string formatId);
		string GetAccountsInfo(DumpDescription desc);
		string AccountsInfoToNativeFormat(DumpDescription desc);
		void TransformDump(DumpDescription desc);
	}

	public class DumpDescription
	{
		public string m_MigrationParameters;
		public string m_SourcePlatformID;
		public string m_NativeQuickInfo;
		public string m_AccountsInfo;
		public string m_LocalNativeDumpDirectory;
		public string m_LocalTransformedDumpDirectory;
	}

	public static class MigratorConfig
	{
		public static string PMMInstallDir = Environment.GetEnvironmentVariable("PMM_INSTALL_DIR");
		public static string PleskBinDir = Environment.GetEnvironmentVariable("PLESK_BIN_DIR");
	}

	public static class MigratorPlatformsManager
	{
		public static string GetPlatformDirectoryByID(string id)
		{
			return Path.Combine(MigratorConfig.PMMInstallDir, id);
		}
	}

	public static class FileUtils
	{
		public static bool IsFileExists(string path)
		{
			return File.Exists(path);
		}
	}

	public static class ProcessHelper
	{
		public static void SyncExecuteSlientCommand(string file, string arguments, out int retCode, out string stdOut, out string stdErr)
		{
			ProcessStartInfo info = new ProcessStartInfo(file, arguments);
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			info.RedirectStandardError = true;
			using (Process process = Process.Start(info))
			{
				var stdErrTask = process.StandardError.ReadToEndAsync();
				stdOut = process.StandardOutput.ReadToEnd();
				stdErr = stdErrTask.Result;
				process.WaitForExit();
				retCode = process.ExitCode;
			}
		}
	}

	public class MigratorException : Exception
	{
		public MigratorException(string message, Exception inner) : base(message, inner)
		{
		}
	}
}

namespace ForeignMigratorCore.Logger
{
	public static class Logger
	{
		public static void Debug(string message, string details)
		{
			Console.Error.WriteLine("{0}: {1}", message, details);
		}

		public static void Error(string message, Exception e)
		{
			Console.Error.WriteLine("{0}: {1}", message, e.Message);
		}
	}
}
