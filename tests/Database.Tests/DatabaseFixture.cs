/*
 * Builds one shared application for the database and message tests. DatabaseApp registers RootDir,
 * GeneralConfigDir and DBDir under a fresh temp folder. The fixture then copies the shipped
 * ScadaBase.xml in, loads the English texts, runs InitInstance, loads the shipped memory map, and
 * attaches a FxDataBaseManager and a message view environment, in that order. Tests reach private
 * members through Field and Call, and use Reopened to read the stored base anew and check what was
 * saved.
 */
using System;
using System.IO;
using System.Reflection;
using DalreVia;
using MDIArhitech;
using MessageView;
using nsFxDataBaseManager;
using SCADATools;
using Xunit;

namespace Database.Tests
{
    /// <summary>The one application object of the process, with the runtime's main window.</summary>
    public class DatabaseApp : CSCADAApp
    {
        public DatabaseApp(string root)
        {
            DirectoryManager.Add("RootDir", root);
            DirectoryManager.Add("GeneralConfigDir", Path.Combine(root, "Configuration"));
            DirectoryManager.Add("DBDir", Path.Combine(root, "DataBase"));
            m_MainWnd = new MyMainFrame();
        }
        public void SetDatabase(MainDataBase db) { _DatabaseManager = db; }
    }

    /// <summary>
    /// The app started as CMyApp does for these parts: CSCADAApp.InitInstance, the shipped memory
    /// map and users' base, the database manager and the message view initialised.
    /// </summary>
    public class DatabaseFixture : IDisposable
    {
        /// <summary>
        /// A new GUID per run keeps runs from sharing files; Dispose removes the folder.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "database-tests-" + Guid.NewGuid().ToString("N"));
        public readonly DatabaseApp App;
        public readonly FxDataBaseManager Db;
        public readonly MSGViewEnvironment MsgEnv;

        public DatabaseFixture()
        {
            string data = Path.Combine(RepoRoot, "MDIArhitech", "data");
            Directory.CreateDirectory(Path.Combine(Root, "Configuration"));
            // Only ScadaBase.xml is copied, so the base the tests change is this temp copy, not
            // the file in the repository.
            File.Copy(Path.Combine(data, "Configuration", "ScadaBase.xml"), Path.Combine(Root, "Configuration", "ScadaBase.xml"));
            // Loaded before the app starts; the English message texts the tests assert come from
            // this file.
            CLanguageSupport.LoadFromFile(Path.Combine(data, "Language", "English", "Language.txt"));
            App = new DatabaseApp(Root);
            App.InitInstance();
            App.MainWnd.Visible = true;
            Assert.True(App.MemoryMap.Load(Path.Combine(data, "MemoryMap.dat")));
            Db = new FxDataBaseManager();
            Db.Path = App.DirectoryManager.Get("GeneralConfigDir");
            App.SetDatabase(Db);
            Db.InitInstance();
            MsgEnv = new MSGViewEnvironment();
            MsgEnv.InitInstance();
        }

        public static string RepoRoot
        {
            get
            {
                DirectoryInfo d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                while (!File.Exists(Path.Combine(d.FullName, "FXScada.slnx"))) d = d.Parent;
                return d.FullName;
            }
        }

        /// <summary>A manager reading the stored base afresh, as the next start of the program does.</summary>
        public FxDataBaseManager Reopened()
        {
            FxDataBaseManager db = new FxDataBaseManager();
            db.Path = Db.Path;
            Assert.True(db.LoadFromBase());
            return db;
        }

        /// <summary>
        /// Walks from the runtime type through its base types, because GetField with NonPublic does
        /// not return private fields declared in a base class; throws MissingFieldException when no
        /// level has the name.
        /// </summary>
        public static object Field(object o, string name)
        {
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (f != null) return f.GetValue(o);
            }
            throw new MissingFieldException(name);
        }
        public static void Call(object o, string name, params object[] args)
        {
            // Unlike Field, searches only non-public instance methods of the runtime type; a name
            // not found leaves GetMethod null and Invoke throws.
            o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, args);
        }

        public void Dispose()
        {
            try { Directory.Delete(Root, true); } catch { }
        }
    }

    /// <summary>
    /// xUnit creates one DatabaseFixture for all classes marked Collection("App") and runs them one
    /// after another, so they share and change the same app, base and journal.
    /// </summary>
    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<DatabaseFixture> { }
}
