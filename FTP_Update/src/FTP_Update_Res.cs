namespace FTP_Update
{
  /// <summary>
  /// Anchor of the plug-in's resources (FTP_Update_Res.resx: the "ftpbtn" icon of the toolbar
  /// button), read through ComponentResourceManager(typeof(FTP_Update_Res)).
  /// </summary>
  public class FTP_Update_Res
  {
  }
}
