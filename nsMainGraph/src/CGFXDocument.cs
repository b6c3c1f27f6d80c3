/*
 * Describes a document kind to the MDI base: a fixed GUID identifies it, it is backed by
 * CDocument, and its name comes from CLanguageSupport.
 */
using System;
using System.Runtime.InteropServices;
using DalreVia;
using System.Windows.Forms;
using GraphX;

namespace nsMainGraph {
	public sealed class CGFXDocument : CMDIDocumentAttribute{
		public CGFXDocument():base() 
		{
			m_guid = new Guid("52369ab9-844f-49cb-a4db-468e66934e62");
		}
		public override Type GetDocumentType()
		{
			return typeof(CDocument);
		}

		public override string GetName()
		{
			return CLanguageSupport._G("ContainerMIVENEX");
		}
	}
}
