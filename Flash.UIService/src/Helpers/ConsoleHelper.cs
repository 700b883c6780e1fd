namespace Flash.UIService.Helpers;

/// <summary>
///     Provides helper methods for console applications.
/// </summary>
internal static class ConsoleHelper
{
    /// <summary>
    ///     Phrases the specified question and waits for user answer.
    /// </summary>
    /// <param name="message">The message (question) to the user.</param>
    /// <returns>true if user answers "yes", otherwise false.</returns>
    public static bool YesOrNoQuestion(string message)
    {
        if (message == null)
        {
            throw new ArgumentNullException(nameof(message));
        }

        Console.ResetColor();
        WriteColorLn(message, ConsoleColor.Yellow);

        Console.WriteLine();

        WriteColor("Type ", ConsoleColor.DarkGray);
        WriteColor("Y", ConsoleColor.Green);
        WriteColor("es or ", ConsoleColor.DarkGray);
        WriteColor("N", ConsoleColor.Green);
        WriteColor("o to answer.", ConsoleColor.DarkGray);

        WriteInputAreaPrefix();

        bool? answer;
        for (;;)
        {
            answer = Console.ReadLine()?.ToLower() switch
            {
                "y" or "yes" => true,
                "n" or "no" => false,
                null => false,
                _ => null
            };

            if (answer.HasValue)
            {
                break;
            }

            WriteColor("Unrecognized answer. Please try again.", ConsoleColor.Red);
            WriteInputAreaPrefix();
        }

        Console.ResetColor();

        return answer.Value;

        void WriteInputAreaPrefix()
        {
            Console.WriteLine();
            Console.WriteLine();
            WriteColor("Answer: ", ConsoleColor.DarkYellow);
            Console.ForegroundColor = ConsoleColor.Cyan;
        }
    }

    /// <summary>
    ///     Writes the text to the console with specified color.
    /// </summary>
    /// <param name="text">The text.</param>
    /// <param name="color">The color.</param>
    public static void WriteColor(string text, ConsoleColor color)
    {
        Console.ForegroundColor = color;
        Console.Write(text);
        Console.ResetColor();
    }

    /// <summary>
    ///     Writes the text to the console errors with specified color.
    /// </summary>
    /// <param name="text">The text.</param>
    /// <param name="color">The color.</param>
    public static void ErrorWriteColor(string text, ConsoleColor color)
    {
        Console.ForegroundColor = color;
        Console.Error.Write(text);
        Console.ResetColor();
    }

    /// <summary>
    ///     Writes the text in line to the console with specified color.
    /// </summary>
    /// <param name="text">The text.</param>
    /// <param name="color">The color.</param>
    public static void WriteColorLn(string text, ConsoleColor color)
    {
        WriteColor(text + Environment.NewLine, color);
    }

    /// <summary>
    ///     Writes the text in line to the console errors with specified color.
    /// </summary>
    /// <param name="text">The text.</param>
    /// <param name="color">The color.</param>
    public static void ErrorWriteColorLn(string text, ConsoleColor color)
    {
        ErrorWriteColor(text + Environment.NewLine, color);
    }

    /// <summary>
    ///     Writes the empty line to the console errors.
    /// </summary>
    public static void ErrorWriteLn()
    {
        Console.Error.Write(Environment.NewLine);
    }

    /// <summary>
    ///     Writes the header wrapped with angle brackets to the console errors in a red background-highlighted line.
    /// </summary>
    /// <param name="header">The header.</param>
    public static void ErrorWriteHeaderLn(string header)
    {
        if (header == null)
        {
            throw new ArgumentNullException(nameof(header));
        }

        Console.BackgroundColor = ConsoleColor.DarkRed;
        Console.ForegroundColor = ConsoleColor.Yellow;
        Console.Error.WriteLine("  >>  " + header + "  <<  ");
        Console.ResetColor();
    }
}
