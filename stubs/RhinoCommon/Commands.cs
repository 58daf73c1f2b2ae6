// Stand-in for the CAD program's SDK (RhinoCommon), namespace Rhino.Commands: commands found by English name and run.
using System;
using System.Collections.Generic;

namespace Rhino.Commands
{
    /// <summary>
    /// RhinoCommon also has Failure and further results, and a Scripted run mode; this stub defines
    /// only these and Run always passes Interactive.
    /// </summary>
    public enum Result { Success = 0, Cancel = 1, Nothing = 2 }

    public enum RunMode { Interactive = 0 }

    public class CommandEventArgs : EventArgs
    {
        internal CommandEventArgs(string englishName) { CommandEnglishName = englishName; }
        public string CommandEnglishName { get; private set; }
    }

    public abstract class Command
    {
        internal static List<Command> s_Commands = new List<Command>();

        protected Command() { s_Commands.Add(this); }

        public abstract string EnglishName { get; }

        protected abstract Result RunCommand(RhinoDoc doc, RunMode mode);

        public static event EventHandler<CommandEventArgs> BeginCommand;

        public static event EventHandler<CommandEventArgs> EndCommand;

        internal static void OnBeginCommand(string englishName) { BeginCommand?.Invoke(null, new CommandEventArgs(englishName)); }
        internal static void OnEndCommand(string englishName) { EndCommand?.Invoke(null, new CommandEventArgs(englishName)); }

        internal static Command Find(string englishName)
        {
            return s_Commands.Find(c => string.Equals(c.EnglishName, englishName, StringComparison.OrdinalIgnoreCase));
        }

        internal Result Run(RhinoDoc doc)
        {
            OnBeginCommand(EnglishName);
            try
            {
                return RunCommand(doc, RunMode.Interactive);
            }
            finally
            {
                OnEndCommand(EnglishName);
            }
        }
    }
}
