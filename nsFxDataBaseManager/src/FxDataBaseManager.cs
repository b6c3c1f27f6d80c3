/*
 * Keeps the application's users, current user, message map and journal tables in a working DataSet
 * backed by an XML file whose SCADAUSERS elements are stored encrypted with TripleDES through
 * EncryptedXml. InitInstance loads and decrypts the file into _StoredBase and copies each table
 * into _DataSet through FillTable, then builds the toolbar and subscribes to UserChanged. Callers
 * edit _DataSet, and Refresh copies every table back into _StoredBase, serializes it with its
 * schema, encrypts it and saves it. _OkConnection is set by loading and gates saving and user
 * creation. Text journal lines go separately to a per-day file as "#"-separated fields.
 */
using System;
using System.IO;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;
using SCADATools;
using GarraLio;
using DalreVia;
using System.Diagnostics;

namespace nsFxDataBaseManager
{
	/// <summary>
	/// Summary description for FxDataBaseManager.
	/// </summary>
	public class FxDataBaseManager : MainDataBase
	{
		protected Timer _ReserveSaveTimer;
		public DataSetForm _Form;

		protected DockedControl _SelfToolBar;
		protected DockedControlButton _ViewUsersBtn;
		protected DockedControlButton _ViewJournalBtn;

		private Admin _AdminManager;

		new private CSCADAApp App
		{
			get{ return (CSCADAApp)CWinApp.App; }
		}
		private CDirectoryManager DirMan
		{
			get{ return App.DirectoryManager; }
		}

		/// <summary>
		/// For _DataSource 4 this returns a text rather than a connection string; any other value
		/// builds one for ScadaBase.mdb under Path and passes it through
		/// CDirectoryManager.FromUniversalPath.
		/// </summary>
		private string ConnectString
		{
			get
			{
				switch(_DataSource)
				{
					case 4: return "No available"; // Inner DB
					default:
					{
						return CDirectoryManager.FromUniversalPath("Provider=Microsoft.Jet.OLEDB.4.0;data " + 
								"source = "+Path+@"{0}ScadaBase.mdb");
					}
				}
			}
		}
		public override DataSet Data_Set
		{
			get{ return _DataSet; }
		}
		public DockedControl ToolStripBar
		{
			get{ return _SelfToolBar; }
		}
		/// <summary>
		/// Static, so the value is shared by every instance of the manager.
		/// </summary>
		public static int DataSource 
		{ 
			get{ return _DataSource; }
			set{ _DataSource = value; }
		}
		public bool IsConnected{ get{ return _OkConnection; } set{ _OkConnection = value; } }

		/// <summary>
		/// Working copy that callers read and edit; FillTable adds its tables on load.
		/// </summary>
		private System.Data.DataSet _DataSet = new System.Data.DataSet("ScadaBase");
		/// <summary>
		/// Both Encrypt and Decrypt assign this as the algorithm key, so files written earlier can
		/// only be read back with these same 24 bytes.
		/// </summary>
		private static byte [] KeyForCrypting = {1,2,3,4,5,6,7,8,9,10,11,12,13,14,15,16,17,18,19,20,21,22,23,24};
		/// <summary>
		/// EncryptedXml writes the IV in front of each cipher value and reads it back on
		/// decryption, so only the key has to match between runs.
		/// </summary>
		private System.Security.Cryptography.TripleDESCryptoServiceProvider TripleDESKey 
			= new TripleDESCryptoServiceProvider();
		/// <summary>
		/// Starts true, so IsConnected reports true until LoadFromBase has run and set it.
		/// </summary>
		private bool _OkConnection = true;
		public string [] TableNameString = 
		{
			"SCADAUSERS", 
			"MESSAGES", 
			"CURRENTUSER", 
			"MESSAGESMAP",
			"JOURNAL_MAIN",
			"SOURCES"
		};

		private DBSettings _DBSettings = new DBSettings();

		public static int _DataSource = 0;

		public FxDataBaseManager() {}
		public override string GetName()
		{
			return CLanguageSupport._G("DatabaseManager");
		}
		public override Guid GetGuid()
		{
			return new Guid("9189a76a-73c8-442e-bab6-0689adf284d3");
		}
		public override Image GetImage()
		{
			return null;
		}
		public override bool Update()
		{
			return Refresh();
		}
		/// <summary>
		/// The toolbar must exist before OnUserChanged is subscribed, because that handler touches
		/// _ViewUsersBtn. The method returns true even when loading the file failed; that failure
		/// shows only through IsConnected.
		/// </summary>
		public override bool InitInstance()
		{
			LoadFromBase();
			_AdminManager = new Admin(this);
			InitToolBar();
			UserChanged += new UserChangedDelegate(OnUserChanged);
			return true;
		}
		private string DataBaseFile
		{
			get{ return System.IO.Path.Combine(Path, "ScadaBase.xml"); }
		}
		/// <summary>
		/// Button icons come from the "$this.Icon" resource of each form. The users button starts
		/// disabled until an access-level 0 user signs in, while the journal button is always
		/// enabled.
		/// </summary>
		private void InitToolBar()
		{
			_SelfToolBar = new DockedControl();
			_SelfToolBar.ForeColor = Color.White;
			_SelfToolBar.BackColor = Color.RoyalBlue;

			System.ComponentModel.ComponentResourceManager resources = 
				new System.ComponentModel.ComponentResourceManager(typeof(DataSetForm));	
			Bitmap img =
				((System.Drawing.Icon)(resources.GetObject("$this.Icon"))).ToBitmap();

			_ViewUsersBtn = new DockedControlButton("", CLanguageSupport._G("DatabaseManager"), img, 0u);
			ToolStripBar.Add(_ViewUsersBtn);
			_ViewUsersBtn.Click += new EventHandler(OnShowUsersBase);
			_ViewUsersBtn.Enabled = false;

			resources = 
				new System.ComponentModel.ComponentResourceManager(typeof(JournalForm));	
			img =
				((System.Drawing.Icon)(resources.GetObject("$this.Icon"))).ToBitmap();

			_ViewJournalBtn = new DockedControlButton("", CLanguageSupport._G("OperationJournal"), img, 0u);
			ToolStripBar.Add(_ViewJournalBtn);
			_ViewJournalBtn.Click += new EventHandler(OnShowJournal);
			_ViewJournalBtn.Enabled = true;

			App.MainWnd.AddControl2ToolStripContainer(
				ToolStripBar, 
				enmDockSite.Top, 
				new Guid("c2d0c74c-390f-46f7-9ac5-8c20e0dc9129"));	
		}

		/// <summary>
		/// The null check covers the case where no handler is subscribed yet.
		/// </summary>
		internal void FireUserChanged(string s, int level)
		{
			if(UserChanged != null)
				UserChanged(s, level);
		}
		public override event UserChangedDelegate UserChanged;
		protected void OnShowUsersBase(object sender, EventArgs ea)
		{
			ShowManager();
		}
		protected void OnShowJournal(object sender, EventArgs ea)
		{
			ShowJournalForm();
		}
		/// <summary>
		/// Access level 0 enables the users button. Every other level disables it, including the -1
		/// that GetAccessLevel returns for an unknown nick.
		/// </summary>
		public void OnUserChanged(string user, int access)
		{
			if(access == 0) // Administrator => enable data set
			{
				_ViewUsersBtn.Enabled = true;
			}
			else
			{
				_ViewUsersBtn.Enabled = false;
			}
		}

		/// <summary>
		/// The checks run in a fixed order: missing DataSet, no connection, missing table, empty
		/// nick, then empty password. A row built before a failed check is never added, so it is
		/// discarded. A duplicate nick raises ConstraintException only when the schema read from
		/// the file puts a unique constraint on the table. If saving fails, LoadFromBase reloads
		/// the file, which drops this row and any other unsaved edits.
		/// </summary>
		public override CreateUserError CreateNewUser( string nickname, 
			string pass, string fio, int accessLevel, object Tag)
		{
			if(_DataSet == null)
				return CreateUserError.DATABASE_ERROR;
			if(!IsConnected)
				return CreateUserError.DATABASE_ERROR;
			System.Data.DataRow row;

			System.Data.DataTable table = _DataSet.Tables["SCADAUSERS"];
			if(table == null)
				return CreateUserError.DATABASE_ERROR;

			row = table.NewRow();

			if(nickname=="")
				return CreateUserError.NICK_IS_NOT_SET;
			row["NICK"] = nickname;
			if(pass=="")
				return CreateUserError.PASSWORD_IS_NOT_SET;
			row["PASS"] = pass;
			if(fio=="")
				row["FIO"] = "unnamed";
			else
				row["FIO"] = fio;
			row["ACCESSLEVEL"] = accessLevel;
			row["LOCKED"] = 0;

			try
			{
				_DataSet.Tables["SCADAUSERS"].Rows.Add(row);
			}
			catch(System.Data.ConstraintException)
			{
				return CreateUserError.ALREADY_EXISTS;
			}

			if(!Refresh())
			{
				LoadFromBase();
				return CreateUserError.DATABASE_ERROR;
			}

			return CreateUserError.OPERATION_IS_VALID;
		}

		/// <summary>
		/// Each call writes one "time#user#code" line to today's file, named dd.MM.yyyy.msg in the
		/// DBDir directory. The file is created on the first write of the day and appended to after
		/// that.
		/// </summary>
		public override void CreateNewMessageRow(
			string src,
			int code, 
			string user, 
			DateTime time,
			object Tag)
		{
			string FileSpec = App.DirectoryManager.FilePath(
				"DBDir",
				DateTime.Today.ToString("dd.MM.yyyy") + ".msg");

			if(!File.Exists(FileSpec))
			{
				try
				{
					using(StreamWriter sw = File.CreateText(FileSpec))
					{
						sw.WriteLine(time.ToString() +
							"#" + user + "#" + code.ToString());
					}
				}
				catch
				{
					MessageBox.Show(
						CLanguageSupport._G("FileCreationFailed"),
						CLanguageSupport._G("ErrorFileCreation"),
						MessageBoxButtons.OK,
						MessageBoxIcon.Error);
				}
			}
			else
			{
				using(StreamWriter fl = new StreamWriter(FileSpec, true))
				{
					try
					{
						fl.WriteLine(time.ToString() +
							"#" + user + "#" + code.ToString());
					}
					catch
					{
						MessageBox.Show(
							CLanguageSupport._G("FileWriteOperationFailed"),
							CLanguageSupport._G("FileWritingError"),
							MessageBoxButtons.OK,
							MessageBoxIcon.Error);
					}
				}
			}
		}
		/// <summary>
		/// Works like CreateNewMessageRow but adds a fourth field holding the colour as an ARGB
		/// integer. GetStringMessage expects exactly this four-field layout.
		/// </summary>
		public void CreateNewStringMessage(string code, string user, 
			DateTime time, int color)
		{
			string FileSpec = App.DirectoryManager.FilePath(
				"DBDir",
				DateTime.Today.ToString("dd.MM.yyyy") + ".msg");

			if(!File.Exists(FileSpec))
			{
				try
				{
					using(StreamWriter sw = File.CreateText(FileSpec))
					{
						sw.WriteLine(time.ToString() +
							"#" + user + "#" + code + "#" + color.ToString());
					}
				}
				catch
				{
					MessageBox.Show(
						CLanguageSupport._G("FileCreationFailed"),
						CLanguageSupport._G("ErrorFileCreation"),
						MessageBoxButtons.OK,
						MessageBoxIcon.Error);
				}
			}
			else
			{
				using(StreamWriter fl = new StreamWriter(FileSpec, true))
				{
					try
					{
						fl.WriteLine(time.ToString() +
							"#" + user + "#" + code + "#" + color.ToString());
					}
					catch
					{
						MessageBox.Show(
							CLanguageSupport._G("FileWriteOperationFailed"),
							CLanguageSupport._G("FileWritingError"),
							MessageBoxButtons.OK,
							MessageBoxIcon.Error);
					}
				}
			}
		}
		/// <summary>
		/// Each call opens a new modeless form and replaces the reference held in _Form.
		/// </summary>
		public void ShowManager()
		{
			_Form = new DataSetForm();
			_Form.Show();
		}
		public void ShowJournalForm()
		{
			Form jf = new JournalForm();
			jf.ShowDialog();
		}

		public void ShowBrowser()
		{
			Process.Start(
				"iexplore.exe",
				App.DirectoryManager.FilePath("ReportsDir", "report.html"));
		}

		/// <summary>
		/// Any failure while loading, decrypting or parsing sets _OkConnection to false and returns
		/// false, leaving _StoredBase unchanged. Tables in _DataSet that are absent from the file
		/// keep their current rows. FillTable cannot fail in this loop, because the table names
		/// come from _StoredBase itself.
		/// </summary>
		public override bool LoadFromBase()
		{
			try
			{
				XmlDocument doc = new XmlDocument();
				doc.Load(DataBaseFile);
				Decrypt(doc, TripleDESKey);
				DataSet stored = new DataSet();
				stored.ReadXml(new XmlNodeReader(doc), XmlReadMode.ReadSchema);
				_StoredBase = stored;
			}
			catch
			{
				_OkConnection = false;
				return false;
			}
			_OkConnection = true;
			foreach(DataTable t in _StoredBase.Tables)
				if(!FillTable(t.TableName))
					return false;
			return true;
		}

		/// <summary>
		/// The tables are copied into _StoredBase before the file is written, so a failed write
		/// still leaves _StoredBase updated. The schema is written along with the data so that
		/// reloading restores column types and constraints.
		/// </summary>
		public override bool Refresh()
		{
			if(!IsConnected)
				return false;
			foreach(DataTable t in _DataSet.Tables)
				if(!UpdateTable(t.TableName))
					return false;
			try
			{
				XmlDocument doc = new XmlDocument();
				using(StringWriter sw = new StringWriter())
				{
					_StoredBase.WriteXml(sw, XmlWriteMode.WriteSchema);
					doc.LoadXml(sw.ToString());
				}
				// Only the XmlDocument copy is encrypted; _StoredBase stays in plain text in
				// memory.
				Encrypt(doc, "SCADAUSERS", TripleDESKey);
				doc.Save(DataBaseFile);
			}
			catch
			{
				return false;
			}
			return true;
		}

		// The base as last read from or written to the file.
		private DataSet _StoredBase = new DataSet("ScadaBase");

		/// <summary>
		/// Clone copies only the schema. The target is cleared and refilled with ImportRow, and
		/// AcceptChanges marks every row unchanged so a later save starts from a clean state.
		/// </summary>
		private bool FillTable(string tablename)
		{
			DataTable src = _StoredBase.Tables[tablename];
			if(src == null)
				return false;
			DataTable dst = _DataSet.Tables[tablename];
			if(dst == null)
			{
				dst = src.Clone();
				_DataSet.Tables.Add(dst);
			}
			dst.Clear();
			foreach(DataRow row in src.Rows)
				dst.ImportRow(row);
			dst.AcceptChanges();
			return true;
		}

		/// <summary>
		/// AcceptChanges commits pending edits. The old stored table is removed first because a
		/// DataSet rejects two tables with the same name. Copy detaches the stored table from later
		/// edits until the next Refresh.
		/// </summary>
		private bool UpdateTable(string tablename)
		{
			DataTable t = _DataSet.Tables[tablename];
			if(t == null)
				return false;
			t.AcceptChanges();
			if(_StoredBase.Tables.Contains(tablename))
				_StoredBase.Tables.Remove(tablename);
			_StoredBase.Tables.Add(t.Copy());
			return true;
		}

		public void ClearMessagesTable()
		{
		}

		/// <summary>
		/// Linear scan with an exact, case-sensitive comparison; the first matching row wins.
		/// </summary>
		private DataRow FindUser(string user)
		{
			DataTable table = _DataSet.Tables["SCADAUSERS"];
			if(table != null)
				foreach(DataRow row in table.Rows)
					if(row["NICK"].ToString() == user)
						return row;
			return null;
		}
		/// <summary>
		/// A locked user gets USER_LOCKED whatever password is given, because the lock check comes
		/// before the password check.
		/// </summary>
		public override UserError CheckUser(string user, string pass)
		{
			if(_DataSet.Tables["SCADAUSERS"] == null)
				return UserError.TABLE_NOT_FOUND;
			DataRow row = FindUser(user);
			if(row == null)
				return UserError.USER_NOT_FOUND;
			if(Convert.ToInt32(row["LOCKED"]) != 0)
				return UserError.USER_LOCKED;
			if(row["PASS"].ToString() != pass)
				return UserError.INVALID_PASSWORD;
			return UserError.OPERATION_IS_VALID;
		}
		public override int GetAccessLevel(string user)
		{
			DataRow row = FindUser(user);
			if(row == null)
				return -1;
			return Convert.ToInt32(row["ACCESSLEVEL"]);
		}
		public string GetUserName(string user)
		{
			return "Admin";
		}
		public override string GetCurrentUserNick()
		{
			DataTable table = _DataSet.Tables["CURRENTUSER"];
			if(table == null || table.Rows.Count == 0)
				return "";
			return table.Rows[0]["NICK"].ToString();
		}
		/// <summary>
		/// Rows.Add with an array fills columns in order, so the nick lands in the first column,
		/// which is the one GetCurrentUserNick reads. Refresh saves the change immediately.
		/// </summary>
		public override void SetCurrentUser(string user)
		{
			DataTable table = _DataSet.Tables["CURRENTUSER"];
			if(table == null)
				return;
			table.Clear();
			table.Rows.Add(new object[]{ user });
			Refresh();
		}
		/// <summary>
		/// An unknown nick is ignored; otherwise the lock is saved at once through Refresh.
		/// </summary>
		public void LockUser(string user)
		{
			DataRow row = FindUser(user);
			if(row == null)
				return;
			row["LOCKED"] = 1;
			Refresh();
		}
		public void UnLockUser(string user)
		{
			DataRow row = FindUser(user);
			if(row == null)
				return;
			row["LOCKED"] = 0;
			Refresh();
		}
		/// <summary>
		/// Finds the first MESSAGESMAP row whose section, bit and state all match, then resolves
		/// its CODE through GetJournalMessage. With no match the results stay empty and red.
		/// </summary>
		public void GetMessage(string sectionName, int nbit, int bitState, out string sMessage, out Color Clr)
		{
			Clr = Color.Red;
			sMessage = "";
			DataTable map = _DataSet.Tables["MESSAGESMAP"];
			if(map == null)
				return;
			foreach(DataRow row in map.Rows)
				if(row["SECTION"].ToString() == sectionName &&
					Convert.ToInt32(row["BIT"]) == nbit &&
					Convert.ToInt32(row["STATE"]) == bitState)
				{
					GetJournalMessage(row["CODE"].ToString(), out sMessage, out Clr);
					return;
				}
		}
		/// <summary>
		/// Each SOURCES row names another table in _DataSet; those tables are searched in SOURCES
		/// order, and names that are missing are skipped. FORECOLOR goes through double and uint so
		/// that unsigned ARGB values above int.MaxValue survive; for example 4294901760 becomes
		/// -65536, which is opaque red.
		/// </summary>
		public void GetJournalMessage(string code, out string sMessage, out Color Clr)
		{
			Clr = Color.Red;
			sMessage = "";
			DataTable sources = _DataSet.Tables["SOURCES"];
			if(sources == null)
				return;
			foreach(DataRow src in sources.Rows)
			{
				DataTable table = _DataSet.Tables[src["TABLE"].ToString()];
				if(table == null)
					continue;
				foreach(DataRow row in table.Rows)
					if(row["CODE"].ToString() == code)
					{
						sMessage = row["MESSAG"].ToString();
						Clr = Color.FromArgb((int)(uint)Convert.ToDouble(row["FORECOLOR"]));
						return;
					}
			}
		}

		/// <summary>
		/// Spaces are removed first, then the string is split at the first '#'. For example, "a
		/// b#c#d" gives Left "ab" and Right "c#d"; with no '#', both stay null.
		/// </summary>
		private void GetMessageParams(string sIn, out string Left, out string Right)
		{
			Left = null; Right = null;
			sIn = sIn.Replace(" ", "");
			int index = sIn.IndexOf("#"); 
			if(index >= 0)
			{
				Left = sIn.Substring(0, index);
				Right = sIn.Remove(0, index+1);
			}
		}

		/// <summary>
		/// Reads today's file line by line and keeps only four-field lines whose third field equals
		/// code. A later match overwrites an earlier one, so the last line of the day wins.
		/// Three-field lines from CreateNewMessageRow never match.
		/// </summary>
		public void GetStringMessage(string code, out string sMessage, out Color Clr)
		{
			sMessage = "";
			Clr = Color.Black;

			string FileSpec = App.DirectoryManager.FilePath(
				"DBDir",
				DateTime.Today.ToString("dd.MM.yyyy") + ".msg");

			if(!File.Exists(FileSpec))
				return;

			using(StreamReader sr = new StreamReader(FileSpec))
			{
				String sTime = "", sUser = "", sCode = "";
				while((sCode = sr.ReadLine()) != null)
				{
					GetMessageParams(sCode, out sTime, out sUser);
					if(sTime == "")
						continue;
					string[] fields = sCode.Split('#');
					if(fields.Length == 4 && fields[2] == code)
					{
						sMessage = fields[2];
						Clr = Color.FromArgb(int.Parse(fields[3]));
					}
				}
			}
		}

		/// <summary>
		/// Saves through Refresh and then forces a garbage collection; its signature fits an event
		/// handler such as a timer tick.
		/// </summary>
		protected void DoReserveSave(object sender, EventArgs ea)
		{
			Refresh();
            GC.Collect();
		}

		/// <summary>
		/// Returns Cancel before InitInstance has created the admin manager.
		/// </summary>
		public override DialogResult ShowAuthorizationForm()
		{
			if(_AdminManager != null)
				return _AdminManager.ShowAuthorizationForm();
            return DialogResult.Cancel;
		}

		/// <summary>
		/// Each pass encrypts the first remaining element with this name and replaces the whole
		/// element with EncryptedData. The replacement removes it from the document, so re-querying
		/// index 0 moves on to the next one, and the loop ends once none are left.
		/// </summary>
		public static void Encrypt(XmlDocument Doc, string ElementToEncrypt, SymmetricAlgorithm Alg)
		{
			// Check the arguments. 
			if (Doc == null)
				throw new ArgumentNullException("Doc");
			if (ElementToEncrypt == null)
				throw new ArgumentNullException("ElementToEncrypt");
			if (Alg == null)
				throw new ArgumentNullException("Alg");

			///////////////////////////////////////////////////
			// Create a new instance of the EncryptedXml class 
			// and use it to encrypt the XmlElement with the 
			// symmetric key.
			///////////////////////////////////////////////////

			EncryptedXml eXml = new EncryptedXml();
			// Sets the key on the caller's algorithm object, which keeps that key afterwards.
			Alg.Key = KeyForCrypting;

			while(Doc.GetElementsByTagName(ElementToEncrypt)[0] as XmlElement != null)
			{
				XmlElement elementToEncrypt = Doc.GetElementsByTagName(ElementToEncrypt)[0] 
					as XmlElement;

				byte[] encryptedElement = eXml.EncryptData(elementToEncrypt, Alg, false);

				EncryptedData encryptedData = new EncryptedData(); 
				encryptedData.Type = EncryptedXml.XmlEncElementUrl;
				string encryptionMethodAlgorithm = EncryptedXml.XmlEncTripleDESUrl;
				encryptedData.EncryptionMethod = new EncryptionMethod(encryptionMethodAlgorithm);
				encryptedData.CipherData.CipherValue = encryptedElement;
				EncryptedXml.ReplaceElement(elementToEncrypt, encryptedData, false);
			}
		}

		/// <summary>
		/// Each pass decrypts the first remaining EncryptedData element and puts the plain XML back
		/// in its place, until none are left. A document with no encrypted elements passes through
		/// unchanged.
		/// </summary>
		public static void Decrypt(XmlDocument Doc, SymmetricAlgorithm Alg)
		{
			if (Doc == null)
				throw new ArgumentNullException("Doc");
			if (Alg == null)
				throw new ArgumentNullException("Alg");

			// Create an EncryptedData object and populate it.
			EncryptedXml edXml = new EncryptedXml();

			Alg.Key = KeyForCrypting;

			while(Doc.GetElementsByTagName("EncryptedData")[0] as XmlElement != null)
			{
				XmlElement encryptedElement = Doc.GetElementsByTagName("EncryptedData")[0] 
					as XmlElement;
				EncryptedData encryptedData = new EncryptedData();
				encryptedData.LoadXml(encryptedElement);

				// Decrypt the element using the symmetric key.
				byte[] dE = edXml.DecryptData(encryptedData, Alg);

				// Replace the encryptedData element with the plaintext XML element.
				edXml.ReplaceData(encryptedElement, dE);
			}
		}
	}
}
