/*
 * Abstract ExternalObject subclass with only a parameterless constructor calling the base.
 */
using System.Windows.Forms;
using SCADATools;

namespace SCADATools
{
  public abstract class CoreComponent : ExternalObject
  {
    public CoreComponent()
      : base()
    {
    }
  }
}
