/*
 * Declares a document descriptor and a view descriptor for the host framework. The view descriptor
 * creates and keeps its own document descriptor, names MnemoSchemaView as the view type to create,
 * and both return localized display names.
 */
namespace Mnemonic
{
    using DalreVia;
    using System;

    public sealed class CMXDocument : CMDIDocumentAttribute
    {
        public CMXDocument()
        {
            // Fixed identifier, so every instance carries the same value.
            this.m_guid = new Guid("52369ab9-844f-49cb-a4db-468e66934e62");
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

    public sealed class CMXView : CMDIViewAttribute
    {
        public CMXView()
        {
            this.m_guid = new Guid("6658e83e-5016-4704-af8f-efff01f5f5ce");
            // Each view descriptor gets a new document descriptor of its own.
            this.m_DocumentAttribute = new CMXDocument();
        }

        public override Type GetViewType()
        {
            return typeof(MnemoSchemaView);
        }

        public override string GetName()
        {
            return CLanguageSupport._G("Mnemoschem");
        }
    }
}
