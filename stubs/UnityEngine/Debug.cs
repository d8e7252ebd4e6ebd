// Stand-in for UnityEngine (the engine, absent here): Debug, ILogger, ILogHandler, Logger and LogType; every log goes through Debug.unityLogger.logHandler.
using System;
using System.Globalization;

namespace UnityEngine
{
	public enum LogType
	{
		Error,
		Warning,
		Log,
		Exception,
	}

	public interface ILogHandler
	{
		void LogFormat(LogType logType, Object context, string format, params object[] args);
		void LogException(Exception exception, Object context);
	}

	public interface ILogger : ILogHandler
	{
		ILogHandler logHandler { get; set; }
		bool logEnabled { get; set; }
		void Log(object message);
		void Log(string tag, object message);
		void Log(string tag, object message, Object context);
		void LogWarning(string tag, object message);
		void LogError(string tag, object message);
	}

	/// <summary>Formats messages ("tag: message" when tagged) and passes them to its handler while enabled.</summary>
	public class Logger : ILogger
	{
		const string kTagFormat = "{0}: {1}";

		public Logger(ILogHandler logHandler)
		{
			this.logHandler = logHandler;
			logEnabled = true;
		}

		public ILogHandler logHandler { get; set; }
		public bool logEnabled { get; set; }

		static string GetString(object message)
		{
			if (message == null) return "Null";
			return message is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : message.ToString();
		}

		public void Log(LogType logType, object message)
		{
			if (logEnabled) logHandler.LogFormat(logType, null, "{0}", GetString(message));
		}

		public void Log(LogType logType, object message, Object context)
		{
			if (logEnabled) logHandler.LogFormat(logType, context, "{0}", GetString(message));
		}

		public void Log(object message) => Log(LogType.Log, message);

		public void Log(string tag, object message)
		{
			if (logEnabled) logHandler.LogFormat(LogType.Log, null, kTagFormat, tag, GetString(message));
		}

		public void Log(string tag, object message, Object context)
		{
			if (logEnabled) logHandler.LogFormat(LogType.Log, context, kTagFormat, tag, GetString(message));
		}

		public void LogWarning(string tag, object message)
		{
			if (logEnabled) logHandler.LogFormat(LogType.Warning, null, kTagFormat, tag, GetString(message));
		}

		public void LogError(string tag, object message)
		{
			if (logEnabled) logHandler.LogFormat(LogType.Error, null, kTagFormat, tag, GetString(message));
		}

		public void LogFormat(LogType logType, Object context, string format, params object[] args)
		{
			if (logEnabled) logHandler.LogFormat(logType, context, format, args);
		}

		public void LogException(Exception exception, Object context)
		{
			if (logEnabled) logHandler.LogException(exception, context);
		}
	}

	/// <summary>The engine's own handler: logs and warnings to standard output, the rest to standard error.</summary>
	sealed class DebugLogHandler : ILogHandler
	{
		/// <summary>
		/// The context argument is ignored here, while in Unity it names the object that the
		/// Console entry selects when clicked.
		/// </summary>
		public void LogFormat(LogType logType, Object context, string format, params object[] args)
		{
			string text = args == null || args.Length == 0 ? format : string.Format(CultureInfo.InvariantCulture, format, args);
			if (logType == LogType.Log || logType == LogType.Warning) System.Console.Out.WriteLine(text);
			else System.Console.Error.WriteLine(text);
		}

		public void LogException(Exception exception, Object context)
		{
			System.Console.Error.WriteLine(exception);
		}
	}

	public static class Debug
	{
		static readonly Logger s_Logger = new Logger(new DebugLogHandler());

		public static ILogger unityLogger => s_Logger;

		/// <summary>
		/// Always false in this stub; in Unity it is true in the Editor and in development builds,
		/// and false only in release players.
		/// </summary>
		public static bool isDebugBuild => false;

		public static void Log(object message) => s_Logger.Log(message);
		public static void LogWarning(object message) => s_Logger.Log(LogType.Warning, message);
		public static void LogError(object message) => s_Logger.Log(LogType.Error, message);
		public static void LogError(object message, Object context) => s_Logger.Log(LogType.Error, message, context);
		public static void LogException(Exception exception) => s_Logger.LogException(exception, null);

		/// <summary>Scene-view lines are not drawn here.</summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
	}
}
