/*
 * Gathers trace text that is written piecewise and sends each completed line to an IConsole as one
 * log entry. Failed assertions go to the console's error log.
 */
using System.Diagnostics;
using System.Text;

namespace PrineFen.Foundation.Unity
{
    /// <summary>Forwards trace output to the console, a line at a time.</summary>
    public class UnityTraceListener : TraceListener
    {
        private readonly IConsole _console;
        private readonly StringBuilder _line = new StringBuilder();

        public UnityTraceListener(IConsole console)
        {
            _console = console;
        }

        public override void Write(string message)
        {
            _line.Append(message);
        }

        public override void WriteLine(string message)
        {
            _line.Append(message);
            _console.Log(_line.ToString());
            // Emptying the builder after logging keeps leftover Write text from being prefixed to
            // the next line.
            _line.Length = 0;
        }

        public override void Fail(string message, string detailMessage)
        {
            _console.LogError(detailMessage == null ? message : message + " " + detailMessage);
        }
    }
}
