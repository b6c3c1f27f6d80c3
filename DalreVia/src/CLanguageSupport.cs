/*
 * Loads a text file of lines shaped like @key = "value" into a static dictionary and serves the
 * strings by key. In each parsed value, a backslash followed by n becomes a newline character. The
 * first occurrence of a key wins, and _G returns a fixed placeholder for unknown keys.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DalreVia;
using System.Windows.Forms;

namespace DalreVia {
    public class CLanguageSupport
    {
        private static Dictionary<string, string> _LangDictionary = new Dictionary<string, string>();

        public static bool LoadFromFile(string fname)
        {
            using (StreamReader w = new StreamReader(fname))
            {
                // Earlier entries are cleared only once the file has opened; if opening throws,
                // the old strings stay.
                _LangDictionary.Clear();

                int line_num = 0;

                while (!w.EndOfStream)
                {
                    string s = w.ReadLine();
                    if (line_num == 431)
                    {
                        Console.WriteLine("2op2");
                    }

                    string wkey, wstr;

                    if (ParseString(s, out wkey, out wstr))
                    {
                        try
                        {
                            string reStr = wstr;
                            bool bisFind = false;
                            // Each backslash-n pair becomes {0}, and String.Format then inserts
                            // '\n'; for example, "A\nB" becomes "A{0}B" and then "A", newline,
                            // "B".
                            for (int i = 0; i < reStr.Length-1; i++)
                            {
                                if (reStr[i] == '\\' && reStr[i + 1] == 'n')
                                {
                                    reStr = reStr.Remove(i, 2);
                                    reStr = reStr.Insert(i, "{0}");
                                    bisFind = true;
                                }
                            }
                            if (bisFind)
                            {
                                // A value that also contains other braces makes Format throw, and
                                // the catch below drops that line.
                                reStr = String.Format(reStr, '\n');
                            }

                            // Later duplicates of a key are ignored.
                            if(!_LangDictionary.ContainsKey(wkey))
                            _LangDictionary.Add(wkey, reStr);

                        }
                        catch
                        {

                        }

                    }
                    line_num++;
                }
            }//using (StreamReader w = new StreamReader(fname))
            return true;
        }

        //Check pars
        private static bool ParseString(string input, out string key, out string val)
        {
            key = "";
            val = "";
            if (input == null)
                return false;
            if (input.Length < 1)
                return false;

            // Leading spaces and tabs are removed down to one character, so a blank line ends here
            // as a single character that is not '@'.
            while ((input[0] == ' ' || input[0] == '\t') && input.Length > 1)
            {
                input = input.Remove(0, 1);
            }

            if (input[0] != '@')
                return false;
            input = input.Remove(0, 1);

            int Separator = input.IndexOf('=');
            if (Separator < 0)
                return false;

            // The key is the text between '@' and the first '='; for '  @title = "Hi"' it becomes
            // "title" once trailing blanks are cut.
            key = input.Substring(0, Separator);
            if (key.Length < 1)
                return false;

            // Only trailing blanks are trimmed, so a space right after '@' stays part of the key.
            while ((key[key.Length-1] == ' ' || key[key.Length-1] == '\t') && key.Length > 1)
            {
                key = key.Remove(key.Length-1, 1);
            }

            input = input.Remove(0, Separator + 1);
            Separator = input.IndexOf('\"');
            if (Separator < 0)
                return false;
            ++Separator;
            // The value runs from the first quote to the last one, so inner quotes are kept; a
            // line with a single quote has no value and is skipped.
            int Separator2 = input.LastIndexOf('\"');
            if (Separator2 < Separator)
                return false;

            val = input.Substring(Separator, Separator2 - Separator);

            return true;
        }

        public static string _G(string key)
        {
            string val;
            if (_LangDictionary.TryGetValue(key, out val))
            {
                return val;
            }

            // Missing keys return this placeholder instead of throwing.
            return "????"; 
        }
    }

  
}
