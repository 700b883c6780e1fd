/*
 * Turns raw command output into data other code can read: it strips terminal colour escape
 * sequences, turns bare line feeds into CRLF, then gathers named regex groups into a dictionary.
 * LanUtility and NetworkService pass output of ip, systemd-resolve and route commands through it,
 * and LanUtility's own DNS parser reuses the text cleanup alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Flash.Features.Business.NetworkConfigurator.Core;

/// <summary>
/// Class containing functions to convert
/// <para>
/// command output strings to collections or another data structures
/// to program can easy use them.
/// </para>
/// </summary>
internal static class CommandOutputHelper
{
    /// <summary>
    /// Converts output text to dictionary using its key value pairs
    /// met in regular expression catch groups like ``?&lt;key&gt;value``.
    /// <para>
    /// It searches pairs with given regex pattern in the full output string and
    /// builds a dictionary contains pairs
    /// with key based on catch group names and given filter names with a value inside.
    /// </para>
    /// </summary>
    public static Dictionary<string, string> ConvertCommandOutputToDictionary(string output, string regexPattern,
                                                                              string[] filter)
    {
        string convertedOutput = ConvertLinuxTextToWindowsText(output);
        // Text is cleaned first so patterns never have to skip colour codes or care about the line
        // ending style.
        var matchCollection = Regex.Matches(convertedOutput, regexPattern);
        var parsedValues = new Dictionary<string, string>();
        foreach (Match match in matchCollection)
        {
            foreach (Group group in match.Groups)
            {
                // Only named groups listed in the filter are kept, compared case-sensitively, so
                // the whole-match group "0" and unnamed groups are dropped.
                if (filter.Contains(group.Name))
                {
                    // Keys are lowercased and trimmed. A second match that yields the same group
                    // name makes Dictionary.Add throw ArgumentException, so callers get at most
                    // one match per name or an exception.
                    parsedValues.Add(group.Name.ToLower().Trim(), group.Value.Trim());
                }
            }
        }

        return parsedValues;
    }

    /// <summary>
    /// Converts Linux specific text (like terminal formatting)
    /// <para>
    /// returned by using Process.Output(), Process.StandardError()
    /// to windows line separators to make it possible applying regex
    /// to it and giving results as program required and manipulate it on Windows.
    /// </para>
    /// </summary>
    public static string ConvertLinuxTextToWindowsText(string text)
    {
        // Removes ANSI SGR sequences, for example "\x1b[32mUP\x1b[0m" becomes "UP"; the lazy .*?
        // stops at the first m.
        string replaceSequenceResult = Regex.Replace(text, @"\x1b\[.*?m", string.Empty);
        // The lookbehind leaves existing CRLF pairs alone, so "a\r\nb\nc" becomes "a\r\nb\r\nc"
        // with no doubled carriage return.
        string result = Regex.Replace(replaceSequenceResult, @"(?<!\r)\n", "\r\n");
        return result;
    }
}
