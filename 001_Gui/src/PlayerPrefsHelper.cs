/*
 * Adds a "pp" console command for reading and editing Unity PlayerPrefs. PP takes the first word
 * as the subcommand and passes the rest to the matching handler. An unknown or missing subcommand
 * prints the usage text. Getters print only when the key exists. Setters split off the key, parse
 * the value and echo it on success. Clear and remove print nothing.
 */
using System;
using UnityEngine;

public static class PlayerPrefsHelper
{
    public static void RegisterConsoleCommands()
    {
        // Must run once before "pp" is available in the console.
        Console.RegisterCommand("pp", PP);
    }

    private static void PP(string Arguments, Action<string> Out)
    {
        string KeyWord, AfterKeyWord;
        if (Console.ExtractWord(Arguments, out KeyWord, out AfterKeyWord))
        {
            // Only the subcommand is lowercased, so "GETI" works; keys keep their case.
            KeyWord = KeyWord.ToLower();

            if (KeyWord == "clear")
                PP_Clear(Out);
            else if (KeyWord == "remove")
                PP_Remove(AfterKeyWord, Out);
            else if (KeyWord == "has")
                PP_HasKey(AfterKeyWord, Out);
            else if (KeyWord == "geti")
                PP_GetInt(AfterKeyWord, Out);
            else if (KeyWord == "getf")
                PP_GetFloat(AfterKeyWord, Out);
            else if (KeyWord == "gets")
                PP_GetString(AfterKeyWord, Out);
            else if (KeyWord == "seti")
                PP_SetInt(AfterKeyWord, Out);
            else if (KeyWord == "setf")
                PP_SetFloat(AfterKeyWord, Out);
            else if (KeyWord == "sets")
                PP_SetString(AfterKeyWord, Out);
            else
                PP_Usage(Out);
        }
        else
            PP_Usage(Out);
    }

    private static void PP_Usage(Action<string> Out)
    {
        Out("This command manipulates player preferences (PlayerPrefs class)");
        Out("Usage:");
        Out("  pp clear");
        Out("  pp remove KEY");
        Out("  pp has  KEY");
        Out("  pp geti KEY");
        Out("  pp getf KEY");
        Out("  pp gets KEY");
        Out("  pp seti KEY VALUE");
        Out("  pp setf KEY VALUE");
        Out("  pp sets KEY VALUE");
    }

    private static void PP_Clear(Action<string> Out)
    {
        // Removes every stored preference at once, with no confirmation.
        PlayerPrefs.DeleteAll();
    }

    private static void PP_Remove(string Argument, Action<string> Out)
    {
        // The whole trimmed remainder is the key here; setters instead take the key as the first
        // word through Console.ExtractWord.
        string key = Argument.Trim();
        PlayerPrefs.DeleteKey(key);
    }

    private static void PP_HasKey(string Argument, Action<string> Out)
    {
        string key = Argument.Trim();
        Out(PlayerPrefs.HasKey(key).ToString());
    }

    private static void PP_GetInt(string Argument, Action<string> Out)
    {
        string key = Argument.Trim();

        // A missing key prints nothing rather than a default 0.
        if (PlayerPrefs.HasKey(key))
            Out(PlayerPrefs.GetInt(key).ToString());
    }

    private static void PP_GetFloat(string Argument, Action<string> Out)
    {
        string key = Argument.Trim();

        if (PlayerPrefs.HasKey(key))
            Out(PlayerPrefs.GetFloat(key).ToString());
    }

    private static void PP_GetString(string Argument, Action<string> Out)
    {
        string key = Argument.Trim();

        if (PlayerPrefs.HasKey(key))
            Out(PlayerPrefs.GetString(key).ToString());
    }

    private static void PP_SetInt(string Arguments, Action<string> Out)
    {
        string key, valueStr; int value;

        // Example: "pp seti volume 5" stores 5 under "volume". If the value fails to parse,
        // nothing is stored or printed.
        if (Console.ExtractWord(Arguments, out key, out valueStr) && int.TryParse(valueStr, out value))
        {
            PlayerPrefs.SetInt(key, value);
            Out(value.ToString());
        }
    }

    private static void PP_SetFloat(string Arguments, Action<string> Out)
    {
        string key, valueStr; float value;

        // Parsed with float.TryParse under the current culture; the original text is echoed, not
        // the parsed value.
        if (Console.ExtractWord(Arguments, out key, out valueStr) && float.TryParse(valueStr, out value))
        {
            PlayerPrefs.SetFloat(key, value);
            Out(valueStr.ToString());
        }
    }

    private static void PP_SetString(string Arguments, Action<string> Out)
    {
        string key, valueStr;

        // The rest after the key is stored verbatim, without parsing.
        if (Console.ExtractWord(Arguments, out key, out valueStr))
        {
            PlayerPrefs.SetString(key, valueStr);
            Out(valueStr);
        }
    }
}
