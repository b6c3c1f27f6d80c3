/*
 * Adds a toolbar with one FTP button to the host's main window when InitInstance runs, and
 * clicking the button opens a topmost updater form. The form field is shared by the click and
 * Disposed handlers, so only one form exists at a time.
 */
using SCADATools;
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using GarraLio;

namespace FTP_Update
{
  public class FTP_Updater: ExternalObject
  {
    private CSCADAApp App
    {
      // The cast throws InvalidCastException if the global application object is not a CSCADAApp.
      get { return (CSCADAApp)DalreVia.CWinApp.App; }
    }
    protected DockedControl _SelfToolBar = new DockedControl();
    protected DockedControlButton _FTPBtn;

    public DockedControl FTP_Bar { get { return _SelfToolBar; } }

    private void InitToolBarAndBtns() 
    {
      FTP_Bar.ForeColor = Color.White;
      FTP_Bar.BackColor = Color.RoyalBlue;


      ComponentResourceManager m_Resources = new ComponentResourceManager(typeof(FTP_Update_Res));
      System.Drawing.Image ftpBtnImage=null; 

      // If the ftpbtn resource is missing or is not an Icon, the error is swallowed and the button
      // gets a null image.
      try
      {
        ftpBtnImage = ((System.Drawing.Icon)m_Resources.GetObject("ftpbtn")).ToBitmap();
      }
      catch
      { }

      _FTPBtn = new DockedControlButton("FTP", "", ftpBtnImage, 0);
      _FTPBtn.Enabled = true;
      _FTPBtn.Click+=new EventHandler(FTPBtnClick);
      
      _SelfToolBar.Add(new DockedControlButton[] { _FTPBtn });
      // The toolbar docks at the top under the same GUID that GetGuid returns.
      App.MainWnd.AddControl2ToolStripContainer(this.FTP_Bar, enmDockSite.Top, new System.Guid("6dfd0ca2-ee14-4976-b27e-502afabb19e2"));
    }
    FTP_Updeter_Form _updaterForm;
    protected void FTPBtnClick(object sender, System.EventArgs e)
    {
      // Clicks while a form is open do nothing until OnCloseWnd clears the field on disposal.
      if (_updaterForm == null)
      {
        _updaterForm = new FTP_Updeter_Form();
        _updaterForm.Disposed += new EventHandler(OnCloseWnd);
        _updaterForm.Opacity = .95;
        _updaterForm.TopMost = true;
        _updaterForm.Show();
      }
    }
    protected void OnCloseWnd(object o, EventArgs ea)
    {
      _updaterForm = null;
    }
    public override string GetName()
    {
      return "FTP Updater";
    }
    public override System.Guid GetGuid()
    {
      return new System.Guid("6dfd0ca2-ee14-4976-b27e-502afabb19e2");
    }

    public override bool InitInstance() 
    {
      InitToolBarAndBtns();
      return true; 
    }
    public override bool PostInitialize() { return base.PostInitialize(); }
    public override void ExitInstance() { }
  }
}
