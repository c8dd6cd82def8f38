// Stand-in for the maker's Common library (logging): each logger writes its lines to the log file
// of this run in LogFolder, and LogException writes an exception to a crash file beside it.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;

namespace Common.Logging.Interfaces {
	public interface ILog {
		void Info(string sMessage);
		void Warning(string sMessage);
		void Error(string sMessage);
	}
}

namespace Common.Logging.Classes {
	public class LogfileManager {
		public static readonly LogfileManager Instance = new LogfileManager();

		private readonly string sLogFileName = "log_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".txt";
		private readonly object fileLock = new object();

		/// <summary>
		/// Loggers are made in static fields before the folder is set, so it is read each time a
		/// line is written.
		/// </summary>
		public string LogFolder { get; set; } = Path.GetTempPath();

		private string LogFile {
			get { return Path.Combine(LogFolder, sLogFileName); }
		}

		/// <summary>
		/// Gives a logger named after the class whose code calls this.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Interfaces.ILog GetCurrentClassLogger() {
			return new Logger(new StackFrame(1).GetMethod().DeclaringType.FullName);
		}

		public void LogException(Exception ex) {
			Directory.CreateDirectory(LogFolder);
			File.WriteAllText(Path.Combine(LogFolder, "crash_" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + ".txt"), ex.ToString());
		}

		public List<string> ActualLogAndAllCrashes() {
			List<string> files = new List<string>();
			if (File.Exists(LogFile)) {
				files.Add(LogFile);
			}
			if (Directory.Exists(LogFolder)) {
				files.AddRange(Directory.GetFiles(LogFolder, "crash_*.txt"));
			}
			return files;
		}

		private void write(string sLevel, string sLogger, string sMessage) {
			lock (fileLock) {
				Directory.CreateDirectory(LogFolder);
				File.AppendAllText(LogFile, string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1} {2}: {3}{4}", DateTime.Now, sLevel, sLogger, sMessage, Environment.NewLine));
			}
		}

		private class Logger : Interfaces.ILog {
			private readonly string sName;

			public Logger(string sName) {
				this.sName = sName;
			}

			public void Info(string sMessage) {
				Instance.write("INFO", sName, sMessage);
			}

			public void Warning(string sMessage) {
				Instance.write("WARNING", sName, sMessage);
			}

			public void Error(string sMessage) {
				Instance.write("ERROR", sName, sMessage);
			}
		}
	}
}
