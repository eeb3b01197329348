using System;
using UnityEngine;

namespace PrineFen.Foundation.Unity
{
    /// <summary>
    /// Console over the engine's Debug log; a message gets its context's name as prefix and is cut
    /// to MaxMessageLength when that is above zero.
    /// </summary>
    internal class UnityConsole : UnityServiceManager, IConsole
    {
        public int MaxMessageLength { get; set; }

        public override string Name { get { return "Console"; } }

        public void Log(string format, params object[] args)
        {
            Debug.Log(Format(null, format, args));
        }

        public void Log(INamedContext context, string format, params object[] args)
        {
            Debug.Log(Format(context, format, args));
        }

        public void LogWarning(string format, params object[] args)
        {
            Debug.LogWarning(Format(null, format, args));
        }

        public void LogWarning(INamedContext context, string format, params object[] args)
        {
            Debug.LogWarning(Format(context, format, args));
        }

        public void LogError(string format, params object[] args)
        {
            Debug.LogError(Format(null, format, args));
        }

        public void LogError(INamedContext context, string format, params object[] args)
        {
            Debug.LogError(Format(context, format, args));
        }

        public void LogException(Exception e)
        {
            Debug.LogException(e);
        }

        public void LogException(INamedContext context, Exception e)
        {
            // The context goes on a plain line, so an error report is raised once, by the exception.
            Debug.Log(Format(context, e.GetType().Name, null));
            Debug.LogException(e);
        }

        public void LogDebug(string format, params object[] args)
        {
            Log(format, args);
        }

        /// <summary>A message without arguments is taken as it is, braces included.</summary>
        private string Format(INamedContext context, string format, object[] args)
        {
            var message = args != null && args.Length > 0 ? string.Format(format, args) : format;
            if (context != null)
                message = "[" + context.Name + "] " + message;
            if (MaxMessageLength > 0 && message.Length > MaxMessageLength)
                message = message.Substring(0, MaxMessageLength);
            return message;
        }
    }
}
