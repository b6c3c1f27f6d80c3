namespace MnemoSchemaEditor
{
    using System;
    using System.Windows.Forms;

    static class Program
    {
        [STAThread]
        static void Main()
        {
            MnemoSchemaEditor editor = new MnemoSchemaEditor();
            // Cancel in the language dialog leaves the editor unbuilt (no menu): nothing to run.
            if (editor.Menu != null)
            {
                Application.Run(editor);
            }
        }
    }
}
