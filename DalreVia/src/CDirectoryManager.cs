/*
 * Maps string keys to directory paths and resolves file names inside those directories without
 * regard to case. Add makes the path end with a separator and walks it one component at a time.
 * Each component is matched against existing subdirectories ignoring case, and missing ones are
 * created; the resolved path is then stored under the key. FilePath and FilePath_ByStartPath
 * return an existing file whose name matches ignoring case, otherwise the plain concatenation.
 * Static helpers give the executable's directory and strip a root from a path.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Collections;

namespace DalreVia
{
    public sealed class CDirectoryManager
    {
        //------------------------------------
        #region .private data ...
        private Hashtable _Directories = new Hashtable();
        #endregion

        #region .constructor/destructor ...
        //------------------------------------
        public CDirectoryManager() { }
        #endregion

        #region .methods ...
        //------------------------------------
        public bool Add(string Key, string path)
        {
            string apath = "";

            // Every stored path ends with a separator, which the prefix stripping in FilePath
            // relies on.
            if (path.LastIndexOf(Path.DirectorySeparatorChar) != path.Length - 1)
            {
                path += Path.DirectorySeparatorChar;
            }//if (path.LastIndexOf(Path.DirectorySeparatorChar) != path.Length - 1)

            int NextSlashPos = -1;
            int dirname_start_pos = 0;

            bool bAbsolutePath = false;
            {
                NextSlashPos = path.IndexOf(Path.DirectorySeparatorChar);
                if (NextSlashPos != 0)
                {
                    if (NextSlashPos > 0)
                    {
                        // A first separator after position 0, as in "C:\data\img\", marks the path
                        // as absolute, and "C:\" becomes the base to walk from.
                        bAbsolutePath = true;
                    }
                    else
                    {
                        return false;//not found = error
                    }
                   
                }

                apath += path.Substring(0, NextSlashPos) + Path.DirectorySeparatorChar;


                // For "C:\data\img\" the walk starts at index 3, and the next separator is at 7,
                // so the first component is "data".
                dirname_start_pos = NextSlashPos + 1;

                NextSlashPos = path.IndexOf(Path.DirectorySeparatorChar, dirname_start_pos);
            }

            // A path with one component, such as "C:\" or "data\", skips the walk and is stored as
            // it is, without touching the disk.
            if (NextSlashPos >= 0 || !bAbsolutePath)
            {


                if (NextSlashPos < 0 && !bAbsolutePath)
                {
                    apath += path.Substring(dirname_start_pos, NextSlashPos - dirname_start_pos) + Path.DirectorySeparatorChar;
                }
                else
                {


                    do
                    {
                        // An empty component, as from a doubled separator, fails here; directories
                        // created for earlier components remain.
                        if (NextSlashPos - dirname_start_pos <= 0) return false;
                        string[] SubDirs = Directory.GetDirectories(apath);
                         
                        string currDirName = path.Substring(dirname_start_pos, NextSlashPos - dirname_start_pos);

                        bool bFind = false;
                        {
                            for (int i = 0; i < SubDirs.Length; i++)
                                if (SubDirs[i].ToLower() == (apath + currDirName).ToLower())
                                {
                                    // Takes the name from the disk, so the stored path keeps the
                                    // existing directory's case even when the argument's case
                                    // differs.
                                    apath += SubDirs[i].Remove(0, apath.Length) + Path.DirectorySeparatorChar;
                                    bFind = true;
                                    break;
                                }
                        }
                        if (!bFind)
                        {
                            // A component with no match ignoring case is created, so Add can build
                            // a whole directory tree.
                            Directory.CreateDirectory(apath + currDirName);
                            apath += currDirName + Path.DirectorySeparatorChar;
                        }


                        dirname_start_pos = NextSlashPos + 1;
                        NextSlashPos = path.IndexOf(Path.DirectorySeparatorChar, dirname_start_pos);

                    } while (NextSlashPos >= 0);
                }//
            }//if (NextSlashPos >= 0)

            path = apath;


            // A duplicate key returns false only after the directories have been found or created.
            if (_Directories.Contains(Key)) return false;
            _Directories.Add(Key, path);
            return true;
        }//Add(string Key, string path)

        public string FilePath(string dir_key, string fname)
        {
            // Get returns null for an unknown key, because the Hashtable indexer yields null.
            string s = Get(dir_key);
             
            string[] files = Directory.GetFiles(s);

            for (int i = 0; i < files.Length; i++)
                if (files[i].Remove(0, s.Length).ToLower() == fname.ToLower())
                    return files[i];
                


            // With no match, returns the path the file would have, so callers can create it.
            return s + fname;
        }//public string FilePath(string dir_key, string fname)


        public static string FilePath_ByStartPath(string dir_path, string fname)
        {
            // dir_path must end with a separator, or the prefix removal leaves one at the front of
            // each name and nothing matches.
            string[] files = Directory.GetFiles(dir_path);

            for (int i = 0; i < files.Length; i++)
                if (files[i].Remove(0, dir_path.Length).ToLower() == fname.ToLower())
                    return files[i];
   
            return dir_path + fname;
        }//public static string FilePath_ByStartPath(string dir_path, string fname)


        public static string FromUniversalPath(string path_str)
        {
            // Replaces {0} with the platform separator; for example, "Sounds{0}click.wav" becomes
            // "Sounds\click.wav" on Windows.
            return String.Format(path_str, Path.DirectorySeparatorChar);
        }//FromUniversalPath(string path_str)


        public void Remove(string Key)
        {
            _Directories.Remove(Key);
        }
        public void RemoveAll()
        {
            _Directories.Clear();
        }
        public int Count
        {
            get
            {
                return _Directories.Count;
            }
        }


        public string Get(string Key)
        {
            return (string)_Directories[Key];
        }




        //Static Owner directory
        //------------------------------------
        public static string ApplicationRootDirectory
        {
            get
            {
                // The executable's directory with a trailing separator appended.
                int path_end_pos = Application.ExecutablePath.LastIndexOf(Path.DirectorySeparatorChar);
                string owner_dir = Application.ExecutablePath.Substring(0, path_end_pos);


                return owner_dir + Path.DirectorySeparatorChar;

            }
        }//static string ApplicationRootDirectory

        public static bool IsAbsolutePath(string sPath)
        {
            // Any colon counts as absolute, so a drive path like "C:\x" is absolute and a rooted
            // Unix path like "/usr" is not.
            int pos = sPath.IndexOf(":");
            if (pos >= 0)
                return true;
            return false;
        }//static bool IsAbsolutePath(string sPath)


        /// <summary>
        /// Removes the root from the path; if no colon remains, a leading separator is dropped and
        /// true is returned.
        /// </summary>
        public static bool TryToMakeRelativePath(string root, string sPath, out string sRetPath)
        {
            sRetPath = "";

            if (sPath == null || sPath == "")
                return false;

            if (root == null)
                sRetPath = sPath.Replace(ApplicationRootDirectory, "");
            else
                sRetPath = sPath.Replace(root, "");

            if (!IsAbsolutePath(sRetPath))
            {
                if (sRetPath.Length > 0 && sRetPath[0] == Path.DirectorySeparatorChar)
                    sRetPath = sRetPath.Remove(0, 1);
                return true;
            }

            // sRetPath keeps the stripped text even when false is returned.
            return false;
        }


        #endregion
    }//class CDirectoryManager

}
