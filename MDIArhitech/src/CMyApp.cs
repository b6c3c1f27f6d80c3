using System;
using System.Windows.Forms;
using System.IO;
using System.Collections;
using DalreVia;
using SCADATools;


namespace MDIArhitech
{
	public class CMyApp : CSCADAApp
	{
		private MDIChildsAdjustmentForm _MDIUserViewManager;
		private FileStream _filestreamControlling;

		private MDIChildsAdjustmentForm MDIUserViewManager
		{
			get { return _MDIUserViewManager; }
		}

		private ArrayList _DriversFilesNamesList = new ArrayList();

		#region Constructors

		public CMyApp()
			:
			base()
		{
		}

		#endregion

		#region Read Assemblies


		/// <summary>
		/// Пытается загрузить сборку как часть вида и загрузить ее в приложение
		/// </summary>
		/// <param name="name">Путь к файлу сборки</param>
		/// <returns>Успешность операции</returns>
		protected bool TryToReadAssembly(string name)
		{
			bool bViewAdded = false;
			// пытаемся загрузить как dll
			try
			{
				//folder filter
				if (name.IndexOf(@"\.svn\") >= 0)
				{
					return false;
				}

				// LoadFrom keeps the assembly loaded for the life of the process, even when no
				// type in it is used.
				System.Reflection.Assembly a = System.Reflection.Assembly.LoadFrom(name);
				// GetTypes throws when any type in the file cannot be loaded; the outer catch then
				// rejects the whole file.
				Type[] tt = a.GetTypes();
				foreach (Type t in tt)
				{
					if (t.IsInterface == false)
					{
						// чьих наследников мы будем пытаться создать?
						Type b = t.BaseType;
						// если наследники вида
						if (b == typeof(CMDIViewAttribute))
						{
							//пытаемся создать объект указанного класса, с типом предка CMDIViewAttribute
							try
							{
								AddViewAttribute(Activator.CreateInstance(t));
								bViewAdded = true;
							}
							catch
							{
								CSCADAApp.Log.WriteLine(CLanguageSupport._G("ErrorViewCreating") + t.ToString()
									+ ". " + CLanguageSupport._G("File") + ": " + name);
								return false;
							}
						}
						else if (b == typeof(ExternalObject))
						{
							#region Попытка загрузки сборки как внешнего объекта
							try
							{
								//пытаемся создать объект указанного класса, с типом предка ExternalObject
								ExternalObject externalObject = (ExternalObject)Activator.CreateInstance(t);
                                // загрузка внешних обьектов:
                                AddExternalObject(externalObject);
							}
							catch
							{
								CSCADAApp.Log.WriteLine(CLanguageSupport._G("ErrorExternalObjectCreating") + t.ToString()
									+ ". " + CLanguageSupport._G("File") + ": " + name);
							}
							#endregion
						}
						else if (b == typeof(DriverObject))
						{
							#region Попытка загрузки сборки как драйвера
							try
							{
								// A driver type is created once for every entry in drivers.cfg
								// equal to its file name, so a name listed twice yields two driver
								// instances. The comparison is case-sensitive and uses the name
								// only, without its folder.
								for (int i = 0; i < _DriversFilesNamesList.Count; i++)
								{
									string str = name;
									// For "C:\App\DocumentsViews\Drv\ModBus.dll" this gives j just
									// past the last separator, and str becomes "ModBus.dll".
									int j = str.LastIndexOf(Path.DirectorySeparatorChar) + 1;
									str = name.Substring(j, name.Length - j);
									string neededFileName = _DriversFilesNamesList[i] as string;
									if (str == neededFileName)
									{
										//пытаемся создать объект указанного класса, с типом предка DriverObject
										DriverObject drv = (DriverObject)Activator.CreateInstance(t);
										AddDriverObject(drv);
									}
								}
							}
							catch
							{
								CSCADAApp.Log.WriteLine(CLanguageSupport._G("ErrorDriverCreating") + t.ToString()
									+ ". " + CLanguageSupport._G("File") + ": " + name);
							}
							#endregion
						}
						else if (b == typeof(MainDataBase))
						{
							#region Создание менеджера БД
							try
							{
								// If several files declare a MainDataBase subclass, the last one
								// loaded replaces the field, while each instance is still added as
								// an external object.
								_DatabaseManager = (MainDataBase)Activator.CreateInstance(t);
								AddExternalObject(_DatabaseManager);
							}
							catch
							{
								CSCADAApp.Log.WriteLine(CLanguageSupport._G("ErrorDatabaseCreating") + t.ToString()
									+ ". " + CLanguageSupport._G("File") + ": " + name);
							}
							#endregion
						}
					}
				}
			}
			catch
			{
				// возвращаем false, если не удалось загрузить указанный файл как dll
				return false;
			}

			// Files holding only drivers, external objects or a database manager also return
			// false; true means only that a view was added.
			return bViewAdded;
		}
		/// <summary>
		/// Пытается загрузить сборку как внутренний объект приложения
		/// </summary>
		/// <param name="name">Путь к файлу сборки</param>
		/// <returns>Успешность операции</returns>
		protected bool TryToReadCoreComponents(string name)
		{
			// пытаемся загрузить как dll
			try
			{
				//fold filter
				if (name.IndexOf(@"\.svn\") >= 0)
				{
					return false;
				}

				System.Reflection.Assembly a = System.Reflection.Assembly.LoadFrom(name);
				Type[] tt = a.GetTypes();
				foreach (Type t in tt)
				{
					if (t.IsInterface == false)
					{
						// чьих наследников мы будем пытаться создать?
						Type b = t.BaseType;
						if (b == typeof(CoreComponent))
						{
							#region Попытка загрузки сборки как внутреннего объекта
							try
							{
								//пытаемся создать объект указанного класса, с типом предка CoreComponent
								CoreComponent cmp = (CoreComponent)Activator.CreateInstance(t);
                                AddCoreComponent(cmp);
							}
							catch
							{
								CSCADAApp.Log.WriteLine(CLanguageSupport._G("ErrorExternalObjectCreating") + t.ToString()
									+ ". " + CLanguageSupport._G("File") + ": " + name);
							}
							#endregion
						}
					}
				}
			}
			catch
			{
				// возвращаем false, если не удалось загрузить указанный файл как dll
				return false;
			}

			// Always returns false; callers cannot tell from the result whether a component was
			// added.
			return false;
		}
		/// <summary>
		/// Загружает библиотеки со всех поддиректорий
		/// </summary>
		/// <param name="Path">Путь к директории с начала которой происходит загрузка</param>
		protected void ReadViewAssemblies(string Path)
		{
			try
			{
				string[] strings;

				// отделяем файлы от директоий
				strings = Directory.GetFiles(Path);
				string[] directories = Directory.GetDirectories(Path);

				// обрабатываем файлы
				foreach (string i in strings)
				{
					TryToReadAssembly(i);
				}

				// обрабатываем директории
				foreach (string i in directories)
				{
					// Files are handled before subfolders, so the order in which objects are added
					// follows the folder depth. Any error in a folder, such as missing access,
					// silently skips the rest of that folder.
					ReadViewAssemblies(i);
				}
			}
			catch
			{
			}
		}
		/// <summary>
		/// Загружает библиотеки с внутренними приложениями со всех поддиректорий
		/// </summary>
		/// <param name="Path">Путь к директории с начала которой происходит загрузка</param>
		protected void ReadCoreComponentsAssemblies(string Path)
		{
			try
			{
				string[] strings;

				// отделяем файлы от директоий
				strings = Directory.GetFiles(Path);
				string[] directories = Directory.GetDirectories(Path);

				// обрабатываем файлы
				foreach (string i in strings)
				{
					TryToReadCoreComponents(i);
				}

				// обрабатываем директории
				foreach (string i in directories)
				{
					ReadCoreComponentsAssemblies(i);
				}
			}
			catch
			{
			}
		}

		#endregion

		#region Controlling only one exemplar of program
		private bool IsAnotherExemplarRunning()
		{
			// Releases this process's own handle first, so a repeated check does not mistake our
			// own open file for another running copy.
			CloseControllingFile();
			string strFilePath = CDirectoryManager.FromUniversalPath(
				Environment.GetEnvironmentVariable("windir") + @"{0}$$temp.ctr");
			// An existing control file is probed by overwriting it: if another running copy still
			// holds it open, the write throws and that copy is reported as running. A stale file
			// left by a crash is simply rewritten.
			if (File.Exists(strFilePath))
			{
				byte[] b = new Byte[] { 10, 20, 30 };
				try
				{
					File.WriteAllBytes(strFilePath, b);
				}
				catch
				{
					return true;
				}
			}
			_filestreamControlling = File.Open(strFilePath, FileMode.Create);
			// The lock spans the file's current length, which is zero right after FileMode.Create,
			// so it covers no bytes; another process is kept out by the open handle's sharing, not
			// by this range.
			_filestreamControlling.Lock(0, _filestreamControlling.Length);
			return false;
		}
		private void CloseControllingFile()
		{
			if (_filestreamControlling != null)
			{
				// The unlock must use the same offset and length as the lock; the stream length is
				// unchanged since locking, so both ranges match.
				_filestreamControlling.Unlock(0, _filestreamControlling.Length);
				_filestreamControlling.Close();
			}
		}
		#endregion

		/// <summary>
		/// Must run before ReadViewAssemblies, because drivers are matched against this list while
		/// the views folder is scanned. Entries are appended, so calling it again duplicates them.
		/// </summary>
		protected bool ReadNeededDriversList()
		{
			try
			{
				using (StreamReader sr = new StreamReader(
					DirectoryManager.FilePath("GeneralConfigDir", "drivers.cfg")))
				{
					// Empty lines are skipped; a line of only spaces and tabs is trimmed down to
					// "" and is still added, where it matches no file name.
					while (sr.EndOfStream == false)
					{
						string line = sr.ReadLine();
						if (line.Length == 0)
						{
							continue;
						}
						while (line != null &&
							line.Length > 0 &&
							(line[0] == ' ' ||
							line[0] == '	'))
						{
							line = line.Remove(0, 1);
						}
						while (line != null &&
							line.Length > 0 &&
							(line[line.Length - 1] == ' ' ||
							line[line.Length - 1] == '	'))
						{
							line = line.Remove(line.Length - 1, 1);
						}
						_DriversFilesNamesList.Add(line);
					}
				}
			}
			catch
			{
				return false;
			}
			return true;
		}

		#region Init Instance

		/// <summary>
		/// Инициализация экземляра-объекта приложения
		/// </summary>
		public override bool InitInstance()
		{
			base.InitInstance();
			System.Threading.Thread.CurrentThread.Priority = System.Threading.ThreadPriority.Normal;

			// инициализируются директории, к которым будем обращаться
			InitDirectories();

			// загружаются все внутренние объекты
			ReadCoreComponentsAssemblies(DirectoryManager.Get("CoreComponentsDir"));

			// то, какие драйверы входять в проект, указано в файле drivers.cfg
			ReadNeededDriversList();
			// загружаются все видовые объекты
			ReadViewAssemblies(DirectoryManager.Get("ViewsDir"));

			// DBManager is set only when the view scan finds a MainDataBase subclass; without one,
			// startup stops before any window is created.
			if (DBManager == null)
			{
				CSCADAApp.Log.WriteLine(CLanguageSupport._G("ThereisNoConnectedDatabase"));
				return false;
			}

			// a change of user is journalled (message 888)
			DBManager.UserChanged += new MainDataBase.UserChangedDelegate(_AdminTool_UserChanged);
			m_MainWnd = new MyMainFrame();

			_MDIUserViewManager = new MDIChildsAdjustmentForm(this);
			_AdjustmentsManager.Initialize(this);

			// Добавление view в меню "Окна"
			GarraLio.MenuControlButton menu = ((CSCADAMainFrame)this.MainWnd).ExtWindowsItem;
			if (menu.Menu == null)
			{
				menu.Menu = new ContextMenu();
			}
			ArrayList cmd = DocManager.Get2DListAttrByDoc();
			for (int i = 0; i < cmd.Count; i++)
			{
				ArrayList bufDocList = (ArrayList)cmd[i];
				// Each inner list is expected to hold at least one view; its first entry supplies
				// the document name for the parent menu item.
				CMDIViewAttribute templ = (CMDIViewAttribute)bufDocList[0];
				MenuItem MenuItemDoc = new MenuItem(templ.DocAttribute.GetName());
				menu.Menu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] { MenuItemDoc });
				for (int j = 0; j < bufDocList.Count; j++)
				{
					templ = (CMDIViewAttribute)bufDocList[j];
					MenuItem MenuItemView = new MenuItem(templ.GetName());
					MenuItemDoc.MenuItems.AddRange(
						new System.Windows.Forms.MenuItem[] { MenuItemView });
					// The Tag carries the view attribute read back by OnViewClick; an item without
					// a Tag does nothing there.
					MenuItemView.Tag = templ;
					MenuItemView.Click += new EventHandler(OnViewClick);
				}
			}
            this.AdjustmentsManager.GlobalAdjustmentsMenuItem.Click += new EventHandler(GlobalAdjustmentsMenuItem_Click);

			m_MainWnd.Visible = true;
			(MainWnd as CSCADAMainFrame).DoFullScreenMode();

			// Загружается карта памяти
			if (true != MemoryMap.Load(DirectoryManager.FilePath("RootDir", "MemoryMap.dat")))
			{
				CSCADAApp.Log.WriteLine(CLanguageSupport._G("MemoryMapLoadingFailed"));
				return false;
			}
			InitializeDrivers(DirectoryManager.Get("GeneralConfigDir"));
			InitializeExternalObjects(DirectoryManager.Get("GeneralConfigDir"));

			if (DBManager == null)
			{
				CSCADAApp.Log.WriteLine(CLanguageSupport._G("DatabaseManagerNotFound"));
				return false;
			}

            // The post-initialization steps run only after drivers and external objects have been
            // initialized from the configuration folder.
            MainWnd.PostCreateInitialization();
            _MDIUserViewManager.PostInitialize();
			_AdjustmentsManager.PostInitialize();
            PostInitializeCoreComponents();
            PostInitializeDrivers();
            PostInitializeExternalObjects();

			// Settings load after post-initialization, because LoadConfiguration writes
			// UserViewName into the view manager created above.
			LoadConfiguration();
			SoundManager.PlaySync("Introduction");
			// выводим окно приветствия. Здесь же авторизация
			if (DBManager.ShowAuthorizationForm() == DialogResult.Cancel)
			{
				return false;
			}

			return true;
		}

        void GlobalAdjustmentsMenuItem_Click(object sender, EventArgs e)
        {
            AdjustmentsManager.ShowDialog();
        }

		#endregion

		#region Exit Instance

		/// <summary>
		/// Дополнительные функции, выполняемые при выходе из приложения
		/// </summary>
		/// <returns></returns>
		public override bool ExitInstance()
		{
			// General.cfg (sound scheme, user view) is read at start, so it is written at exit.
			if (_MDIUserViewManager != null)
				SaveConfiguration();
			return base.ExitInstance();
		}

		#endregion

		#region Views interaction

		/// <summary>
		/// Обработчик события выбора элемента меню Окна...
		/// </summary>
		protected void OnViewClick(object sender, EventArgs ea)
		{
			MenuItem a = (MenuItem)sender;
			if ((a == null) || (a.Tag == null))
			{
				return;
			}
			// окно создается, только если оно еще не открыто
			if (!(CWinApp.App.DocManager.IsFramePresent(((CMDIViewAttribute)a.Tag).GetGuid())))
			{
				CWinApp.App.DocManager.CreateChildFrame(CWinApp.App.DocManager.ActiveDocument, (CMDIViewAttribute)a.Tag, true);
			}
		}

		#endregion

		#region INIT

		/// <summary>
		/// Инициализация Директорий
		/// </summary>
		protected void InitDirectories()
		{
			string rootDir = CDirectoryManager.ApplicationRootDirectory;

			DirectoryManager.Add("RootDir", rootDir);
			DirectoryManager.Add("ViewsDir",
				CDirectoryManager.FromUniversalPath(rootDir + @"DocumentsViews"));
			DirectoryManager.Add("SoundsDir",
				CDirectoryManager.FromUniversalPath(rootDir + @"Sounds"));
			DirectoryManager.Add("ModelsDir",
				CDirectoryManager.FromUniversalPath(rootDir + @"Models"));
			DirectoryManager.Add("PicturesDir", CDirectoryManager.FromUniversalPath(rootDir + @"Pictures"));
			DirectoryManager.Add("SoundsSchemasDir",
				CDirectoryManager.FromUniversalPath(rootDir + @"Configuration{0}Sound"));
			DirectoryManager.Add("GeneralConfigDir",
				CDirectoryManager.FromUniversalPath(rootDir + @"Configuration"));
			DirectoryManager.Add("UsersViewDir",
				CDirectoryManager.FromUniversalPath(rootDir + @"Configuration{0}UsersViews"));
			DirectoryManager.Add("ExternalProgrammsDir", CDirectoryManager.FromUniversalPath(rootDir + @"ExtProgramm"));
			DirectoryManager.Add("ReportsDir", CDirectoryManager.FromUniversalPath(rootDir + @"Reports"));
			DirectoryManager.Add("GraphDir", CDirectoryManager.FromUniversalPath(rootDir + @"GraphSave"));
			DirectoryManager.Add("CoreComponentsDir", CDirectoryManager.FromUniversalPath(rootDir + @"CoreComponents"));
			DirectoryManager.Add("UpdatesDir",
				CDirectoryManager.FromUniversalPath(rootDir + @"Updates"));
			DirectoryManager.Add("DBDir", CDirectoryManager.FromUniversalPath(rootDir + @"DataBase"));

			SoundManager.SoundsDirKey = "SoundsDir";
			SoundManager.SoundsSchemasDirKey = "SoundsSchemasDir";
		}
		/// <summary>
		/// Инициализация Звука
		/// </summary>
		protected void InitSound()
		{
			SoundManager.Add("Alert", DirectoryManager.FilePath("SoundsDir", "SfxAlarm.wav"));
			SoundManager.Add("CloseWindow", DirectoryManager.FilePath("SoundsDir", "Cantmove.wav"));
			SoundManager.Add("Working", DirectoryManager.FilePath("SoundsDir", "working.wav"));
			SoundManager.Add("Login", DirectoryManager.FilePath("SoundsDir", "Logsnd.wav"));
			SoundManager.Add("Logout", DirectoryManager.FilePath("SoundsDir", "Logout.wav"));
			SoundManager.Add("Error", DirectoryManager.FilePath("SoundsDir", "error.wav"));
			SoundManager.Add("Introduction", DirectoryManager.FilePath("SoundsDir", "sparcle.wav"));
			SoundManager.Add("Click", DirectoryManager.FilePath("SoundsDir", "Click.wav"));
			SoundManager.Add("RunMotor", DirectoryManager.FilePath("SoundsDir", "RunMotor.wav"));
			SoundManager.Add("StopMotor", DirectoryManager.FilePath("SoundsDir", "StopMotor.wav"));
		}
		/// <summary>
		/// Читает конфигурационные файлы
		/// </summary>
		public void LoadConfiguration()
		{
			InitSound();
                // открываем файл с настройками
            string generalConfigFile = "General.cfg";
            if (!File.Exists(DirectoryManager.FilePath("GeneralConfigDir", generalConfigFile)))
            {
                MessageBox.Show(CLanguageSupport._G("MainConfigurationFileNotFound"), "MIVENEX");
                return;
            }
            using (StreamReader sr = new StreamReader(
                DirectoryManager.FilePath("GeneralConfigDir", generalConfigFile)))
            {
                string param = null;
                string sound = null;
                string word = sr.ReadLine();
                // читаем первую строчку и проверяем версию конфигурации
                try
                {
                    CSCADAApp.GetSParams(word, out param, out sound);
                }
                catch
                {
                    return;
                }
                // The first line holds the version, written by SaveConfiguration as
                // "#Version=0.22". The value is parsed only as a check and not kept; a value that
                // fails to parse throws out of this method.
                double.Parse(sound);
                // дочитываем конец файла, если он есть
                if (sr.EndOfStream)
                {
                    return;
                }
                word = sr.ReadLine();
                // Lines after the first are read in the fixed order written by SaveConfiguration:
                // sound schema, then user view. A file that ends early keeps the current values
                // for the rest.
                CSCADAApp.GetSParams(word, out param, out sound);
                SoundManager.SoundSchema = sound;

                if (sr.EndOfStream)
                {
                    return;
                }
                word = sr.ReadLine();
                CSCADAApp.GetSParams(word, out param, out sound);
                MDIUserViewManager.UserViewName = sound;
                if (sr.EndOfStream)
                {
                    return;
                }
            }
		}
		/// <summary>
		/// Сохраняет конфигурационные файлы
		/// </summary>
		public void SaveConfiguration()
		{
            string cfgName = "General.cfg";
				// открываем файл с настроками
			using (StreamWriter sr = new StreamWriter(
                DirectoryManager.FilePath("GeneralConfigDir", cfgName)))
			{
                // The version is written with the current culture's number format, and
                // LoadConfiguration parses it back with double.Parse under that same culture, so a
                // file moved between cultures may fail to load.
                sr.WriteLine("#Version=" + 0.22f.ToString());
                sr.WriteLine("#SoundSchema=" + SoundManager.SoundSchema);
                sr.WriteLine("#UserView=" + MDIUserViewManager.UserViewName);
			}

            // Toolbar layout is saved under the same "MIVENEX" key shown in the missing-file
            // message.
            ToolStripManager.SaveSettings(this.MainWnd as Form, "MIVENEX");
		}

		#endregion

        public override void DoUpdateData()
        {
            m_MainWnd.DoUpdateData();
        }


	}

}
