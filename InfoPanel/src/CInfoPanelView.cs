namespace InfoPanel
{
    using System;
    using SCADATools;
    using DalreVia;

    /// <summary>
    /// View descriptor. This descriptor is used to plug the view in the MDI
    /// generic management
    /// </summary>
    public sealed class CInfoPanelView : CMDIViewAttribute
    {
        public CInfoPanelView()
            : base()
        {
            m_guid = new Guid("109d1342-fc48-4495-b8f8-78903788f8d2");
            // Pairs this view with the InfoPanel document descriptor.
            this.m_DocumentAttribute = new InfoDocument();
        }

        /// <summary>
        /// Return the type of the View class
        /// </summary>
        public override Type GetViewType()
        {
            // The form casts its Parent to CChildFrame, so it must be hosted in one.
            return typeof(InfoPanelForm);
        }

        /// <summary>
        /// Return the View Title
        /// </summary>
        public override string GetName()
        {
            // Same text key as the frame title the form sets.
            return CLanguageSupport._G("InfoPanel");
        }
    }
}
