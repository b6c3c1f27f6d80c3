/*
 * Loads a table of text strings from a file into a shared dictionary and serves them by key.
 * LoadFromFile clears the table, passes each line to ParseString, turns each literal backslash-n
 * in a value into a newline and stores the pair. _G then looks strings up and gives "????" for any
 * key that was not loaded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace NormeVia
{
    public class CLanguageSupport
    {

        public static bool LoadFromFile(string fname)
        {
            using (System.IO.StreamReader input = new System.IO.StreamReader(fname))
            {
                _LangDictionary.Clear();
                while (input.EndOfStream == false)
                {
                    string line = input.ReadLine();
                    string key, val;
                    if (ParseString(line, out key, out val))
                    {
                        // When a backslash-n was found, any other braces in the value can make
                        // string.Format throw, and the catch then skips just that line.
                        try
                        {
                            string s = val;
                            bool bInsert = false;

                            int a = 0;

                            // Each backslash-n pair becomes the placeholder {0}, which is filled
                            // with a newline below, so "a\nb" becomes "a{0}b" and then "a",
                            // newline, "b".
                            while (a + 1 < s.Length)
                            {
                                if (s[a] == '\\' && s[a + 1] == 'n')
                                {
                                    s = s.Remove(a, 2);
                                    s = s.Insert(a, "{0}");
                                    bInsert = true;
                                }

                                a++;
                            }

                            if (bInsert)
                                val = string.Format(s, '\n');

                            // The first entry for a key wins, and later duplicates in the file are
                            // ignored.
                            if (_LangDictionary.ContainsKey(key) == false)
                                _LangDictionary.Add(key, val);
                        }
                        catch
                        {
                        }
                    }
                }
            }
            // The only return gives true, while a file that can't be opened or read throws from
            // the reader instead.
            return true;
        }
        private static bool ParseString(string input, out string key, out string val)
        {
            key = "";
            val = "";
            if (input == null || input.Length < 1)
                return false;

            // Strips leading spaces and tabs but keeps at least one character, so the '@' test
            // never indexes an empty string.
            for (; (input[0] == ' ' || input[0] == '\t') && input.Length > 1; input = input.Remove(0, 1)) ;

            if (input[0] != '@')
                return false;

            input = input.Remove(0, 1);

            int pos = input.IndexOf("=");
            if (pos < 0) return false;
            key = input.Substring(0, pos);
            //去掉末尾的空格
            if (key.Length < 1)
                return false;
            while ((key[key.Length - 1] == ' ' || key[key.Length - 1] == '\t') && key.Length > 1)
                key = key.Remove(key.Length - 1, 1);
            input = input.Remove(0, pos + 1);

            int pos1 = input.IndexOf("\"");
            if (pos1 < 0)
                return false;
            pos1++;
            int pos2 = input.LastIndexOf("\"");
            // With a single quote the last-quote index sits just before pos1, so the line is
            // rejected, while "" yields an empty value.
            if (pos2 < pos1)
                return false;
            val = input.Substring(pos1, pos2 - pos1);

            return true;
        }

        private static Dictionary<string, string> _LangDictionary = new Dictionary<string, string>();


        public static string _G(string key)
        {
            string ret;
            if (_LangDictionary.TryGetValue(key, out ret)) 
            {
                return ret;
            }
            else
                return "????";
        }
    }

    

    
}
