/*
 * Abstract ExternalObject subclass declaring only a parameterless constructor that calls base.
 */
namespace SCADATools
{
  public abstract class DriverObject : ExternalObject
  {
    public DriverObject()
      : base()
    {
    }
  }
}
