/*
 * Describes a view kind to the MDI base, with a fixed GUID, MainGraphView as its view type and a
 * name from CLanguageSupport.
 */
using System;
using System.Runtime.InteropServices;
using DalreVia;

namespace nsMainGraph
{
	public sealed class CGFXView : CMDIViewAttribute 
	{
		public CGFXView():base()
		{
			m_guid = new Guid("fa4c0851-91ba-4653-862d-4a4c9c475c69");
			// Ties this view to the document kind that CGFXDocument describes.
			m_DocumentAttribute = new CGFXDocument();
		}
		public override Type GetViewType()
		{
			return typeof(MainGraphView);
		}
		public override string GetName()
		{
			return CLanguageSupport._G("Trends");
		}
	}
}
