/*
 * Last-chance reporting for the whole process. It subscribes to AppDomain unhandled exceptions and
 * to unobserved task exceptions. Each report writes the exception details to the console error
 * stream, sends a formatted entry to the persistent logger delegate, prints the handling thread's
 * details and flushes log4net. One shared lock serializes the handlers and logger replacement, so
 * concurrent reports do not interleave. Until SubscribeToEvents runs, the logger is a no-op.
 */
using Flash.UIService.Helpers;
using System;
using System.Threading;
using System.Threading.Tasks;
using Flash.Utils.Misc.Extensions;
using log4net;
using Environment = System.Environment;

namespace Flash.UIService
{
    internal static class UnhandledExceptionsListener
    {
        #region Fields, Properties, Delegates and Constants

        private const string MESSAGE_CLR_TERMINATING = "CLR is terminating.";

        /// <summary>
        /// The no-op default means the handlers always have a delegate to call.
        /// </summary>
        private static PersistentLogger persistentLogger = (_, _) => { };

        private static readonly object sync = new();

        public delegate void PersistentLogger(string message, bool isError);

        #endregion

        /// <summary>
        /// Each call adds the handlers again, so calling it twice reports every exception twice. A
        /// null logger throws before anything is subscribed.
        /// </summary>
        public static void SubscribeToEvents(PersistentLogger logger)
        {
            lock (sync)
            {
                persistentLogger = logger ?? throw new ArgumentNullException(nameof(logger));
            }

            AppDomain.CurrentDomain.UnhandledException += AppDomainHandler;
            TaskScheduler.UnobservedTaskException += TaskSchedulerHandler;
        }

        private static void AppDomainHandler(object sender, UnhandledExceptionEventArgs e)
        {
            lock (sync)
            {
                var exception = e.ExceptionObject as Exception;

                DumpExceptionDetailsToConsole(exception, sender);
                DumpExceptionDetailsToLogger(exception, sender);
                DumpThreadInfo();

                // When IsTerminating is true the process ends after this handler, so the
                // termination notice goes to both the console and the logger.
                if (e.IsTerminating)
                {
                    DumpClrTerminationMessage();
                }

                // Waits up to 250 ms for log4net appenders to write out buffered entries, which
                // would otherwise be lost if the process exits.
                LogManager.Flush(250);
            }
        }

        private static void TaskSchedulerHandler(object sender, UnobservedTaskExceptionEventArgs e)
        {
            lock (sync)
            {
                // Unobserved task exceptions arrive wrapped in an AggregateException.
                // InnerException gives its first inner exception, and the aggregate itself is used
                // when there is none.
                var exception = e.Exception.InnerException ?? e.Exception;

                DumpExceptionDetailsToConsole(exception, sender);
                DumpExceptionDetailsToLogger(exception, sender);
                DumpThreadInfo();

                LogManager.Flush(250);
            }
        }

        private static void DumpExceptionDetailsToConsole(Exception exception, object sender)
        {
            ConsoleHelper.ErrorWriteHeaderLn("Unhandled exception occurred");
            ConsoleHelper.ErrorWriteLn();

            ConsoleHelper.ErrorWriteColor("Sender: ", ConsoleColor.DarkYellow);
            // A null sender is shown as "n/a".
            ConsoleHelper.ErrorWriteColor(sender?.GetType().FullName ?? "n/a", ConsoleColor.Red);
            ConsoleHelper.ErrorWriteLn();

            ConsoleHelper.ErrorWriteColor("Ex. Type: ", ConsoleColor.DarkYellow);
            ConsoleHelper.ErrorWriteColor(exception.GetType().FullName, ConsoleColor.Red);
            ConsoleHelper.ErrorWriteLn();

            ConsoleHelper.ErrorWriteColor("Message: ", ConsoleColor.DarkYellow);
            ConsoleHelper.ErrorWriteColor(exception.Message ?? "n/a", ConsoleColor.Cyan);
            ConsoleHelper.ErrorWriteLn();
            ConsoleHelper.ErrorWriteLn();

            ConsoleHelper.ErrorWriteColor("Stack Trace: ", ConsoleColor.DarkYellow);
            ConsoleHelper.ErrorWriteLn();
            ConsoleHelper.ErrorWriteColor(exception.StackTrace ?? "n/a", ConsoleColor.Gray);
            ConsoleHelper.ErrorWriteLn();
        }

        private static void DumpExceptionDetailsToLogger(Exception exception, object sender)
        {
            // The true flag marks the entry as an error.
            persistentLogger(exception.PrepareCSWLog(sender), true);
        }

        private static void DumpThreadInfo()
        {
            var handlerThread = Thread.CurrentThread;

            ConsoleHelper.ErrorWriteLn();
            ConsoleHelper.ErrorWriteColor("Handler Thread:", ConsoleColor.DarkYellow);
            ConsoleHelper.ErrorWriteLn();

            ConsoleHelper.ErrorWriteColor("Name: ", ConsoleColor.DarkGray);
            ConsoleHelper.ErrorWriteColor(handlerThread.Name ?? "n/a", ConsoleColor.Gray);
            ConsoleHelper.ErrorWriteLn();

            ConsoleHelper.ErrorWriteColor("Managed Id: ", ConsoleColor.DarkGray);
            // For the current thread this matches the thread's ManagedThreadId.
            ConsoleHelper.ErrorWriteColor(Environment.CurrentManagedThreadId.ToString(), ConsoleColor.Gray);
            ConsoleHelper.ErrorWriteLn();

            ConsoleHelper.ErrorWriteColor("Priority: ", ConsoleColor.DarkGray);
            ConsoleHelper.ErrorWriteColor(handlerThread.Priority.ToString(), ConsoleColor.Gray);
            ConsoleHelper.ErrorWriteLn();

            ConsoleHelper.ErrorWriteColor("Background: ", ConsoleColor.DarkGray);
            ConsoleHelper.ErrorWriteColor(handlerThread.IsBackground.ToString(), ConsoleColor.Gray);
            ConsoleHelper.ErrorWriteLn();

            ConsoleHelper.ErrorWriteColor("From Thread Pool: ", ConsoleColor.DarkGray);
            ConsoleHelper.ErrorWriteColor(handlerThread.IsThreadPoolThread.ToString(), ConsoleColor.Gray);
            ConsoleHelper.ErrorWriteLn();
        }

        private static void DumpClrTerminationMessage()
        {
            ConsoleHelper.ErrorWriteLn();
            ConsoleHelper.ErrorWriteColorLn(MESSAGE_CLR_TERMINATING, ConsoleColor.Magenta);
            ConsoleHelper.ErrorWriteLn();

            persistentLogger(MESSAGE_CLR_TERMINATING, true);
        }
    }
}
