using System;
using System.IO;
using System.Windows.Forms;
using SCADATools;
using Xunit;

namespace Layouts.Tests
{
    /// <summary>The sound settings dialog (Adjustments → Sound settings) and its schemes.</summary>
    [Collection("Layouts")]
    public class SoundsTests
    {
        readonly LayoutFixture F;
        readonly ScadaSoundManager Sounds;
        readonly string SchemesDir, SoundsDir;

        public SoundsTests(LayoutFixture f)
        {
            F = f;
            Sounds = F.App.SoundManager;
            SchemesDir = F.App.DirectoryManager.Get("SoundsSchemasDir");
            SoundsDir = F.App.DirectoryManager.Get("SoundsDir");
            foreach (string file in Directory.GetFiles(SchemesDir))
                File.Delete(file);
            File.WriteAllText(Path.Combine(F.App.DirectoryManager.Get("GeneralConfigDir"), "General.cfg"), "#Version=0.22\n#SoundSchema=\n#UserView=\n");
            Sounds.RemoveAll();
            F.App.LoadConfiguration();   // InitSound: the shipped Sounds/*.wav
        }

        static T Control<T>(Form form, string name) where T : Control
        {
            return (T)LayoutFixture.Find(form, c => c.Name == name);
        }

        /// <summary>Opens the dialog as the menu does and works in it while it is shown.</summary>
        void InSoundDialog(Action<Form> work)
        {
            LayoutFixture.Answer(form =>
            {
                work(form);
                form.DialogResult = DialogResult.OK;
            });
            Sounds.ShowForm();
        }

        void ChooseWav(Form form, string wav)
        {
            LayoutFixture.Answer(dialog =>
            {
                ComboBox name = (ComboBox)LayoutFixture.Find(dialog, c => c is ComboBox && ((ComboBox)c).DropDownStyle == ComboBoxStyle.DropDown);
                name.Text = Path.Combine(SoundsDir, wav);
                LayoutFixture.PressButton(dialog, "Open");
            });
            LayoutFixture.Call(form, "SoundFileBrowse_Click", null, EventArgs.Empty);
        }

        [Fact]
        public void SoundChosenForAnEventInANewSchemeIsSelectedAfterRestart()
        {
            string path = null;
            InSoundDialog(form =>
            {
                Control<ListBox>(form, "SoundsListBox").SelectedItem = "Alert";
                ChooseWav(form, "Click.wav");
                path = Control<TextBox>(form, "SoundFilePathEdit").Text;
                LayoutFixture.Call(form, "PlaySound_Click", null, EventArgs.Empty);
                Control<ComboBox>(form, "SchemsComboBox").Text = "Quiet";
                LayoutFixture.Call(form, "SaveSoundSchemaAs_Click", null, EventArgs.Empty);
            });
            Assert.Equal("Click.wav", path);
            string scheme = File.ReadAllText(Path.Combine(SchemesDir, "Quiet.shh"));
            Assert.Contains("#Alert=Click.wav", scheme);
            Assert.Contains("#Login=Logsnd.wav", scheme);
            Assert.Equal("Quiet", Sounds.SoundSchema);

            F.App.SaveConfiguration();               // at exit
            Sounds.RemoveAll();
            Sounds.SoundSchema = "";
            F.App.LoadConfiguration();               // at the next start

            Assert.Equal("Quiet", Sounds.SoundSchema);
            Assert.Equal(Path.Combine(SoundsDir, "Click.wav"), Path.GetFullPath(((FXSoundPlayer.SoundPlayer)Sounds.SoundPlayers["Alert"]).SoundLocation));
            InSoundDialog(form =>
            {
                Control<ListBox>(form, "SoundsListBox").SelectedItem = "Alert";
                path = Control<TextBox>(form, "SoundFilePathEdit").Text + " " + Control<ComboBox>(form, "SchemsComboBox").Text;
            });
            Assert.Equal("Click.wav Quiet", path);
        }

        [Fact]
        public void RemovedSoundIsSavedAsNullAndSchemesAreSelectedAndRemovedFromTheCombo()
        {
            InSoundDialog(form =>
            {
                ComboBox schemes = Control<ComboBox>(form, "SchemsComboBox");
                schemes.Text = "Full";
                LayoutFixture.Call(form, "SaveSoundSchemaAs_Click", null, EventArgs.Empty);
                Control<ListBox>(form, "SoundsListBox").SelectedItem = "Error";
                LayoutFixture.Call(form, "RemoveSound_Click", null, EventArgs.Empty);
                Assert.Equal("", Control<TextBox>(form, "SoundFilePathEdit").Text);
                schemes.Text = "Silent";
                LayoutFixture.Call(form, "SaveSoundSchemaAs_Click", null, EventArgs.Empty);
                Assert.Equal(new object[] { "Full", "Silent" }, Sorted(schemes));
                Assert.Contains("#Error=null", File.ReadAllText(Path.Combine(SchemesDir, "Silent.shh")));

                schemes.SelectedItem = "Full";                       // select a scheme: its sounds come back
                Assert.NotNull(Sounds.SoundPlayers["Error"]);
                schemes.SelectedItem = "Silent";
                Assert.Null(Sounds.SoundPlayers["Error"]);

                LayoutFixture.Answer(box => LayoutFixture.PressButton(box, "OK"));
                LayoutFixture.Call(form, "RemoveSoundSchema_Click", null, EventArgs.Empty);
                Assert.Equal(new object[] { "Full" }, Sorted(schemes));
            });
            Assert.Contains("#Error=error.wav", File.ReadAllText(Path.Combine(SchemesDir, "Full.shh")));
            Assert.False(File.Exists(Path.Combine(SchemesDir, "Silent.shh")));
            Assert.Equal("", Sounds.SoundSchema);
        }

        static object[] Sorted(ComboBox c)
        {
            object[] items = new object[c.Items.Count];
            c.Items.CopyTo(items, 0);
            Array.Sort(items);
            return items;
        }
    }
}
