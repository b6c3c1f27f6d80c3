namespace InfoPanel
{
    using System;
    using DalreVia;

    /// <summary>
    /// Document descriptor. This descriptor is used to plug the document in the
    /// MDI generic management
    /// </summary>
    public sealed class InfoDocument : CMDIDocumentAttribute
    {
        public InfoDocument() : base()
        {
            // A fixed literal, so every instance of this descriptor carries the same identity.
            m_guid = new Guid("52369ab9-844f-49cb-a4db-468e66934e62");
        }

        /// <summary>
        /// Return the type of the document class
        /// </summary>
        public override Type GetDocumentType()
        {
            // Uses the plain CDocument, since this plug-in defines no document class of its own.
            return typeof(CDocument);
        }

        /// <summary>
        /// Return the document title
        /// </summary>
        public override string GetName()
        {
            return CLanguageSupport._G("ContainerMIVENEX");
        }
    }
}
