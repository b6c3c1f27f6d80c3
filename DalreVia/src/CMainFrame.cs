/*
 * Builds the MDI main window around a dock manager that owns the client area, a menu strip docked
 * at the top, a status strip at the bottom, and any other docked control registered under a Guid
 * key. The Hashtable _ctlInToolBars maps each key to its control. Adding refuses duplicate keys,
 * lookups scan the table, and a Disposed handler drops an entry when its control goes away.
 * InitDockManager must run before MDIClient, GetMDIChilds or the first successful
 * AddControl2ToolStripContainer, because all of them go through _DockManager, which the
 * constructor leaves unset.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DalreVia
{
	public class CMainFrame : Form
	{
		#region Наследники и переменные
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem menuItem3;
		protected System.Windows.Forms.StatusBar statusBar1;
		private System.ComponentModel.Container components = null;

		#endregion
		#region Главное меню и гарнитура
		private GarraLio.DockedMenu _StatusStrip; public GarraLio.DockedMenu MainStatusStrip { get { return _StatusStrip; } }
		protected GarraLio.DockManager _DockManager; public GarraLio.DockManager Dock_Manager { get { return _DockManager;} }

		protected GarraLio.DockedMenu _menuStrip;
		public GarraLio.DockedMenu MainMenu
		{
			get 
			{ 
				return _menuStrip;
			}
		}

		protected void InitDockManager()
		{
			// Менеджер панелей
			_DockManager = new GarraLio.DockManager(this);

			//-----
			_menuStrip = new GarraLio.DockedMenu();
			_StatusStrip = new GarraLio.DockedMenu();

			//> Для корректного показа, программно перерасчитываем
			_StatusStrip.RecalcLayout();

			//-----
			AddControl2ToolStripContainer(MainStatusStrip, GarraLio.enmDockSite.Bottom, new System.Guid("0315ea28-797a-418d-abc9-b5b037dba115"));
			AddControl2ToolStripContainer(MainMenu, GarraLio.enmDockSite.Top, new System.Guid("6021a9f5-6144-4fa9-b876-58260a8c00c7"));
		}
		#endregion
		#region Доступ к панелям

		/// <summary>
		/// Scans the registry linearly. It returns null when no entry has the key or when the
		/// stored value is not a Control.
		/// </summary>
		public Control GetDockedControlByGuid(Guid g)
		{
			// Выбираем объект панели по ключу
			foreach (DictionaryEntry de in _ctlInToolBars)
			{
				// Если находим - возвращаем панель
				if ((Guid)de.Key == g)
				{
					return de.Value as Control;
				}
			}

			// иначе - null
			return null;
		}

		/// <summary>
		/// Добавляет панель в панельки
		/// </summary>
		/// <param name="ctl"></param>
		/// <param name="ds"></param>
		/// <param name="g"></param>
		/// <returns></returns>
		public bool AddControl2ToolStripContainer(GarraLio.DockedControl ctl, GarraLio.enmDockSite ds, System.Guid g)
		{
			// Returns false without docking for a null or already disposed control, and for a key
			// already present, so the first registration under a Guid wins.
			if ((ctl == null)||(ctl.IsDisposed))
			{
				return false;
			}

			if (_ctlInToolBars.ContainsKey(g))
			{
				return false;
			}
			
			// Добавить панель в менеджер панелей
			Dock_Manager.DockControl(ctl, ds);

			// Запоминаем панель по Guid-у
			_ctlInToolBars.Add(g, ctl);
			
			// Подписываемся для удаления при дисполозации
			ctl.Disposed += ctlInToolstripContainer_Disposed;

			return true;
		}

		/// <summary>
		/// Removes the entry whose value is the disposed control. The loop breaks right after
		/// Remove because changing a Hashtable invalidates the running foreach enumerator.
		/// </summary>
		private void ctlInToolstripContainer_Disposed(object sender, EventArgs e)
		{
			foreach (DictionaryEntry de in _ctlInToolBars)
			{
				if (de.Value == sender)
				{
					_ctlInToolBars.Remove(de.Key);
					break;
				}
			}
		}
        private void SetToolStripControlIndex(Control ctl, 
													 int i)
		{


		}

		#endregion
		#region Доступ и гетеры

		/// <summary>
		/// Доступ к дочерним окнам
		/// </summary>
		/// <returns></returns>
		public CChildFrame[] GetMDIChilds()
		{
			// массив окон
			ArrayList arrRetValues = new ArrayList();

			// Выбираем форму окна
			foreach(Control ctl in MDIClient.Controls)
			{
				// Keeps only CChildFrame children of the MDI client, in the client's control
				// order. With none, an empty array is returned.
				if (ctl is CChildFrame)
				{
					arrRetValues.Add(ctl);
				}
			}

			// готовим массив
			CChildFrame[] arrFrames = new CChildFrame[arrRetValues.Count];
            
			// заполняем массив
			for (int i = 0; i < arrRetValues.Count; i++)
			{
				arrFrames[i] = (CChildFrame)arrRetValues[i];
			}

			// возвращаем масиив
			return arrFrames;
		}

		/// <summary>
		/// MDIClient
		/// </summary>
		public Control MDIClient 
		{ 
			// Goes through Dock_Manager, so it throws a NullReferenceException if InitDockManager
			// has not run yet.
			get {return Dock_Manager.ClientControl;} 
		}

		#endregion
		private Hashtable _ctlInToolBars = new Hashtable();

		public CMainFrame()
		{
			InitializeComponent();
            // Registers this form as the application's main window on CWinApp.App as soon as it is
            // constructed.
            CWinApp.App.MainWnd = this;
		}

		/// <summary>
		/// Does nothing and reports success by default; derived frames can override it.
		/// </summary>
		public virtual bool PostCreateInitialization()
		{
			return true;
		}
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose( disposing );
		}

        #region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(292, 271);
			this.IsMdiContainer = true;
			this.Name = "CMainFrame";
			this.Text = "MainFrame";
			this.WindowState = FormWindowState.Maximized;
			this.ResumeLayout(false);
		}
		#endregion

		public virtual void DoUpdateData()
		{
			
		}

		private void toolStrip1_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{

		}

		private void toolStripContainer1_ContentPanel_Load(object sender, EventArgs e)
		{

		}
	}
}
