/*
 * Builds a right-docked toolbar of user-administration buttons and opens modal dialogs that
 * create, lock, delete or switch users against a shared MainDataBase. The constructor stores the
 * database, subscribes to its UserChanged event and then builds the toolbar. Each button click
 * goes through a small handler to a Show method, which creates a fresh dialog over the same
 * database. Whenever the user changes, the current user's access level is read again and the three
 * administrative buttons are enabled only for levels 0 and 1, while the user-switch button stays
 * enabled.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using DalreVia;
using SCADATools;
using GarraLio;

namespace nsFxDataBaseManager
{
/// <summary>
/// Pairs a user nick with an access level; the parameterless constructor leaves the nick empty and
/// the level at 100.
/// </summary>
public class NICK_ACCESS_USER
{
    public string _Nick      = "";
    public int    _Access    = 100; 
    
    public NICK_ACCESS_USER(){}
    public NICK_ACCESS_USER(string nick,int access)
    {
        _Nick = nick;
        _Access = access;
    }
}    
    
    
    
public class Admin
{
    private MainDataBase           _dbManager;
    private CSCADAApp              _ref2App;
    private NewUserForm            _NewUserForm;
    private LockUserForm           _LockUserForm;
    private DeleteUserForm         _DeleteUserForm;
    private AutorizationForm       _AuthorizationForm;
    protected DockedControl        _SelfToolBar;
    protected DockedControlButton  _ViewUsersBtn;
    protected DockedControlButton  _LockUserBtn;
    protected DockedControlButton  _DeleteUserBtn;    
    protected DockedControlButton  _AuthorizationBtn;    
    
    /// <summary>
    /// Casts the global application object and throws InvalidCastException if it is not a
    /// CSCADAApp; ToolBarInit needs it to reach MainWnd.
    /// </summary>
    private CSCADAApp App { get {return (CSCADAApp)CWinApp.App;} }
             
    public MainDataBase DBManager 
    { 
        get 
        {
            return _dbManager;
        }     
    }
    
    public DockedControl ToolStripBar 
    {
         get {return _SelfToolBar;}
    }
    
    /// <summary>
    /// Both properties query the database on every read, so they reflect whoever is logged in now
    /// rather than a cached value.
    /// </summary>
    public string CurrentUser {get {return DBManager.GetCurrentUserNick();}}
    public int AccessLevel {get {return DBManager.GetAccessLevel(CurrentUser);}}
     
    public Admin(MainDataBase ref2DBManager)
    {
        // Assigned before ToolBarInit runs, because ToolBarInit reads AccessLevel through
        // DBManager.
        _dbManager = ref2DBManager;
        DBManager.UserChanged += new MainDataBase.UserChangedDelegate(OnUserChanged);
        ToolBarInit();
    }
    
    protected void OnShowDeleteUserForm (object sender, System.EventArgs ea)
    {
        ShowDeleteUserForm();
    }
    
    protected void OnShowNewUserForm (object sender, System.EventArgs ea)
    {
        ShowNewUserForm();
    }
    
    protected void  OnShowLockUserForm (object sender, System.EventArgs ea)
    {
        ShowLockUserForm();
    }
     
    protected void  OnShowAutorizationForm (object sender, System.EventArgs ea)
    {
        ShowAuthorizationForm();
    }
     
    /// <summary>
    /// Each Show method builds a new dialog over DBManager, overwrites the field and blocks until
    /// the dialog closes.
    /// </summary>
    public void ShowLockUserForm()
    {
        _LockUserForm = new LockUserForm(DBManager);
        _LockUserForm.ShowDialog();
    }
    
    public void ShowNewUserForm()
    {
        _NewUserForm = new NewUserForm(DBManager);
        _NewUserForm.ShowDialog();        
    }
    
    public void ShowDeleteUserForm()
    {
        _DeleteUserForm = new DeleteUserForm(DBManager);
        _DeleteUserForm.ShowDialog();   
    }
    
    /// <summary>
    /// Calls DisableTaskKeys with (1,1) before the dialog. After an OK result it calls it with
    /// (0,0) only when the new user's level is below 2, then raises UserChanged through a
    /// FxDataBaseManager cast, which needs DBManager to be of that type. The dialog result is
    /// returned so callers can tell whether the user changed.
    /// </summary>
    public DialogResult ShowAuthorizationForm()
    {
        AutorizationForm.DisableTaskKeys(1,1);
        _AuthorizationForm = new AutorizationForm(DBManager);
        DialogResult res = _AuthorizationForm.ShowDialog();
        if(res==DialogResult.OK)
        {
            if(DBManager.GetAccessLevel(DBManager.GetCurrentUserNick())<2)
            AutorizationForm.DisableTaskKeys(0,0);
            (DBManager as FxDataBaseManager).FireUserChanged(CurrentUser,AccessLevel);
        }
        return res;
    }
    
    /// <summary>
    /// Ignores the supplied nick and level and reads the level again from the database.
    /// </summary>
    protected void OnUserChanged(string s,int access)
    {
        ToolBarReInit();
    }
    
    

    protected void ToolBarInit()
    {
        _SelfToolBar = new GarraLio.DockedControl();
        ToolStripBar.BackColor = System.Drawing.Color.RoyalBlue;
        ToolStripBar.ForeColor = System.Drawing.Color.White;
        // Each button takes its image from the icon resource of the form it opens, so that form's
        // resources must contain "$this.Icon".
        Icon btnIcon = (Icon)(new System.ComponentModel.ComponentResourceManager(typeof(NewUserForm))).GetObject("$this.Icon");
        _ViewUsersBtn = new DockedControlButton("",CLanguageSupport._G("CreateNewUser"),btnIcon.ToBitmap(),0);
        ToolStripBar.Add(_ViewUsersBtn); 
        _ViewUsersBtn.Click += new System.EventHandler(OnShowNewUserForm);
        _ViewUsersBtn.Enabled = false;           
        
        btnIcon = (Icon)(new System.ComponentModel.ComponentResourceManager(typeof(LockUserForm))).GetObject("$this.Icon");
        _LockUserBtn = new DockedControlButton("",CLanguageSupport._G("DisableUser"),btnIcon.ToBitmap(),0);
        ToolStripBar.Add(_LockUserBtn); 
        _LockUserBtn.Click += new System.EventHandler(OnShowLockUserForm);
        _LockUserBtn.Enabled = false;

        btnIcon = (Icon)(new System.ComponentModel.ComponentResourceManager(typeof(DeleteUserForm))).GetObject("$this.Icon");
        _DeleteUserBtn = new DockedControlButton("",CLanguageSupport._G("RemoveUser"),btnIcon.ToBitmap(),0);
        ToolStripBar.Add(_DeleteUserBtn); 
        _DeleteUserBtn.Click += new System.EventHandler(OnShowDeleteUserForm);
        _DeleteUserBtn.Enabled = false;

        btnIcon = (Icon)(new System.ComponentModel.ComponentResourceManager(typeof(AutorizationForm))).GetObject("$this.Icon");
        _AuthorizationBtn = new DockedControlButton("",CLanguageSupport._G("ChangeUser"),btnIcon.ToBitmap(),0);
        ToolStripBar.Add(_AuthorizationBtn); 
        _AuthorizationBtn.Click += new System.EventHandler(OnShowAutorizationForm);
        // Only the user-switch button is enabled at every level, so a low-level user can still log
        // in as someone else.
        _AuthorizationBtn.Enabled = true;
        
        // For example, level 1 enables create, lock and delete, while level 2 or any other value
        // disables them.
        switch(AccessLevel)
        {
            case 0:
            case 1:{_ViewUsersBtn.Enabled = true; _LockUserBtn.Enabled = true; _DeleteUserBtn.Enabled = true; break;}
            default: {_ViewUsersBtn.Enabled = false; _LockUserBtn.Enabled = false; _DeleteUserBtn.Enabled = false; break;}
        }
        // Docks the toolbar on the right side of the main window's tool strip container under a
        // fixed Guid.
        App.MainWnd.AddControl2ToolStripContainer(ToolStripBar,enmDockSite.Right,new System.Guid("2587b393-ed26-4ab6-8171-96a828821751"));
    }
   
    /// <summary>
    /// Must run only after ToolBarInit, because it toggles the buttons created there using the same
    /// level switch.
    /// </summary>
    protected void ToolBarReInit()
    {
        switch(AccessLevel)
        {
            case 0:
            case 1:{_ViewUsersBtn.Enabled = true; _LockUserBtn.Enabled = true; _DeleteUserBtn.Enabled = true; break;}
            default: {_ViewUsersBtn.Enabled = false; _LockUserBtn.Enabled = false; _DeleteUserBtn.Enabled = false; break;}
        }
    }  
 }
}
