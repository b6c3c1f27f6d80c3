// Stand-in for the outside FTP listing classes FTP_Updeter_Form uses (FTPdirectory, FTPfileInfo):
// written from the form's calls only. It parses the Unix "ls -l" lines an FTP server answers to
// LIST, e.g. "-rw-r--r--   1 root  root  15 Dec 13 19:06 version.txt" or "... Dec 13  2025 name".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace FTP_Update
{
    public class FTPfileInfo
    {
        static readonly Regex LsLine = new Regex(
            @"^(?<type>[-dlbcps])\S{9}\S*\s+\d+\s+\S+\s+\S+\s+(?<size>\d+)\s+(?<date>\w{3}\s+\d{1,2}\s+(\d{1,2}:\d{2}|\d{4}))\s(?<name>.+)$");

        public string FullName;
        public DateTime FileDateTime;
        public long Size;
        internal bool IsDirectory;

        /// <summary>Returns null for a line that is not a listing entry (such as "total 8").</summary>
        internal static FTPfileInfo Parse(string line, string path)
        {
            Match m = LsLine.Match(line);
            if (!m.Success) return null;
            string name = m.Groups["name"].Value.TrimStart(' ');
            if (m.Groups["type"].Value == "l" && name.Contains(" -> "))
                name = name.Substring(0, name.IndexOf(" -> "));
            FTPfileInfo fi = new FTPfileInfo();
            fi.FullName = path + (path.EndsWith("/") ? "" : "/") + name;
            fi.Size = long.Parse(m.Groups["size"].Value);
            fi.IsDirectory = m.Groups["type"].Value == "d";
            fi.FileDateTime = ParseDate(Regex.Replace(m.Groups["date"].Value, @"\s+", " "));
            return fi;
        }

        // "MMM d HH:mm" (within six months, year left out) or "MMM d yyyy".
        static DateTime ParseDate(string s)
        {
            DateTime d;
            if (DateTime.TryParseExact(s, "MMM d yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out d))
                return d;
            d = DateTime.ParseExact(DateTime.Now.Year + " " + s, "yyyy MMM d H:mm", CultureInfo.InvariantCulture);
            // A date without a year that would lie in the future belongs to last year.
            return d > DateTime.Now.AddDays(1) ? d.AddYears(-1) : d;
        }
    }

    public class FTPdirectory : List<FTPfileInfo>
    {
        FTPdirectory() { }

        public FTPdirectory(string listing, string path)
        {
            foreach (string line in listing.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                FTPfileInfo fi = FTPfileInfo.Parse(line, path);
                if (fi != null) Add(fi);
            }
        }

        /// <summary>Files only; ext "" keeps all of them, otherwise names ending in ext.</summary>
        public FTPdirectory GetFiles(string ext)
        {
            FTPdirectory result = new FTPdirectory();
            foreach (FTPfileInfo fi in this)
                if (!fi.IsDirectory && (ext == "" || fi.FullName.EndsWith(ext, StringComparison.OrdinalIgnoreCase)))
                    result.Add(fi);
            return result;
        }

        public FTPdirectory GetDirectories()
        {
            FTPdirectory result = new FTPdirectory();
            foreach (FTPfileInfo fi in this)
                if (fi.IsDirectory) result.Add(fi);
            return result;
        }
    }
}
