/*
 * Builds a multi-line log text for an exception and its inner chain. The outer block holds the
 * sender type, exception type, message and stack trace. Each inner exception follows under a
 * numbered header, all sharing one depth counter capped at ten.
 */
using System;
using System.Text;

namespace Flash.Utils.Misc.Extensions
{
    public static class ExceptionExtensions
    {
        private const int EXCEPTION_MAX_DEPTH = 10;

        /// <summary>
        /// Starts the shared depth counter at zero, so at most ten inner levels are written.
        /// </summary>
        public static string PrepareCSWLog(this Exception ex, object sender = null)
        {
            var depth = 0;
            return FormatException(ex, ref depth, sender);
        }

        private static string FormatException(Exception ex, ref int depth, object sender = null, bool addStackTrace = true, bool startWithNewLine = true)
        {
            // A null exception gives an empty string.
            if (ex == null) return string.Empty;

            var sb = new StringBuilder(startWithNewLine ? Environment.NewLine : string.Empty);

            var message = string.IsNullOrEmpty(ex.Message) ? "<none>" : ex.Message;

            sb.AppendLine($"SENDER: {sender?.GetType().FullName ?? "<none>"}");
            sb.AppendLine("EXCEPTION: ".PadRight(13) + ex.GetType().Name);
            sb.AppendLine("MESSAGE: ".PadRight(13) + message);

            if (addStackTrace)
            {
                var stackTrace =
                    string.IsNullOrEmpty(ex.StackTrace)
                    ? "<none>"
                    : Environment.NewLine + ex.StackTrace;

                sb.AppendLine("STACK TRACE: " + stackTrace);
            }

            // A leaf exception sets depth straight to the cap. Because depth is passed by ref,
            // this ends the loop here and in every enclosing call, so the loop body runs at most
            // once per level. Example: A wrapping B wrapping C writes B under INNER EXCEPTION 1
            // and C under INNER EXCEPTION 2; then C sets depth to 10.
            if (ex.InnerException == null)
                depth = EXCEPTION_MAX_DEPTH;

            while (depth < EXCEPTION_MAX_DEPTH)
            {
                depth++;
                sb.AppendLine($"INNER EXCEPTION {depth}:");
                // Inner blocks repeat the sender line but leave out the stack trace and the
                // leading newline; anything below the tenth inner level is not written.
                sb.AppendLine(FormatException(ex.InnerException, ref depth, sender, false, false));
            }

            return sb.ToString();
        }
    }
}
