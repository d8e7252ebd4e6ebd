// Stand-in for CUDLR (the debug console library, absent here): the command attribute and the console that runs
// typed lines. Written from its callers in src/; the project itself holds CUDLR.QueuedCommand.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace CUDLR
{
	/// <summary>Marks a static method, taking no parameter or a string[] of arguments, as a console command.</summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class CommandAttribute : Attribute
	{
		public CommandAttribute(string command, string help, bool isCheat = false)
		{
			Command = command;
			Help = help;
		}

		public string Command { get; }
		public string Help { get; }
	}

	public delegate void ConsoleChangeHandler(string line);

	public static class Console
	{
		private static List<(string[] words, MethodInfo method)> commands;

		/// <summary>Raised with each line logged.</summary>
		public static event ConsoleChangeHandler OnChange;

		public static event EventHandler OnClear;

		public static void Log(string line)
		{
			OnChange?.Invoke(line);
		}

		/// <summary>
		/// Runs the command whose words (case-insensitive) start the line, the longest such command first, passing it
		/// the remaining words when it takes a string[].
		/// </summary>
		public static void Run(string line)
		{
			string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
				return;
			var match = Commands().FirstOrDefault(c => c.words.Length <= words.Length
				&& c.words.Select((w, i) => string.Equals(w, words[i], StringComparison.OrdinalIgnoreCase)).All(same => same));
			if (match.method == null)
			{
				Log("unknown command: " + line);
				return;
			}
			string[] args = words.Skip(match.words.Length).ToArray();
			try
			{
				match.method.Invoke(null, match.method.GetParameters().Length == 0 ? null : new object[] { args });
			}
			catch (TargetInvocationException e)
			{
				UnityEngine.Debug.LogException(e.InnerException);
			}
		}

		/// <summary>The [Command] static methods of this assembly and the assemblies that reference it, longest first.</summary>
		private static List<(string[] words, MethodInfo method)> Commands()
		{
			if (commands != null)
				return commands;
			Assembly self = typeof(Console).Assembly;
			commands = AppDomain.CurrentDomain.GetAssemblies()
				.Where(a => a == self || a.GetReferencedAssemblies().Any(r => r.FullName == self.FullName))
				.SelectMany(a => a.GetTypes())
				.SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				.Select(m => (attribute: m.GetCustomAttribute<CommandAttribute>(), method: m))
				.Where(c => c.attribute != null)
				.Select(c => (c.attribute.Command.Split((char[])null, StringSplitOptions.RemoveEmptyEntries), c.method))
				.OrderByDescending(c => c.Item1.Length)
				.ToList();
			return commands;
		}
	}
}
