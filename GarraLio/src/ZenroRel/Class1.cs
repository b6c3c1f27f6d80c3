using System.Windows.Forms;

namespace ZenroRel
{
	/// <summary>
	/// Summary description for Class1.
	/// </summary>
	public class Class1
	{
		/// <summary>
		/// Has no state and does nothing when constructed.
		/// </summary>
		public Class1()
		{
		}
	}
}
