using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DalreVia;
using MDIArhitech;
using Run;
using Xunit;

namespace Layouts.Tests
{
    /// <summary>User views (.usv), previous/next view, lock/unlock and the Navigation tool.</summary>
    [Collection("Layouts")]
    public class UserViewsTests : IDisposable
    {
        readonly LayoutFixture F;
        static readonly Guid A = LayoutFixture.ViewGuids[0], B = LayoutFixture.ViewGuids[1], C = LayoutFixture.ViewGuids[2];

        /// <summary>
        /// xUnit makes a new instance for each test, so every test starts with no open windows and
        /// an empty views folder.
        /// </summary>
        public UserViewsTests(LayoutFixture f)
        {
            F = f;
            F.CloseAll();
            foreach (string file in Directory.GetFiles(F.ViewsDir))
                File.Delete(file);
        }

        /// <summary>
        /// The lock is cleared before the windows close, even when a test failed while locked.
        /// </summary>
        public void Dispose()
        {
            F.Views.FixedWindows = false;
            F.CloseAll();
        }

        /// <summary>
        /// windows alternates a view Guid and its Rectangle, as (A, rectA, B, rectB). A wrong order
        /// throws InvalidCastException, and an odd count throws IndexOutOfRangeException.
        /// </summary>
        string SaveView(string name, params object[] windows)
        {
            // Closing first makes the saved file hold only the windows given here.
            F.CloseAll();
            for (int i = 0; i < windows.Length; i += 2)
                F.Open((Guid)windows[i], (Rectangle)windows[i + 1]);
            string file = Path.Combine(F.ViewsDir, name + ".usv");
            F.Views.SaveMDIChilds(file);
            return file;
        }

        [Fact]
        public void SavedViewComesBackWithTheSameWindowsPlacesAndSizes()
        {
            F.Open(A, new Rectangle(10, 20, 300, 200));
            F.Open(B, new Rectangle(350, 40, 250, 180));
            // The handler for the save dialog is set up before the click that opens it. The
            // editable combo is the box for the view name.
            LayoutFixture.Answer(dialog =>
            {
                LayoutFixture.Find(dialog, c => c is ComboBox && ((ComboBox)c).DropDownStyle == ComboBoxStyle.DropDown).Text = "Shift A";
                LayoutFixture.PressButton(dialog, "Save");
            });
            // The handler is invoked by name because it is not public.
            LayoutFixture.Call(F.Views, "SaveAsButton_Click", null, EventArgs.Empty);
            Assert.Contains("Shift A", LayoutFixture.Field<ListBox>(F.Views, "FileList").Items.Cast());
            F.CloseAll();
            // C is open before the load, so the test also sees that loading a view closes windows
            // that are not in it.
            F.Open(C, new Rectangle(0, 0, 100, 100));
            // #UserView names the view without its .usv extension.
            File.WriteAllText(Path.Combine(F.App.DirectoryManager.Get("GeneralConfigDir"), "General.cfg"), "#Version=0.22\n#SoundSchema=\n#UserView=Shift A\n");

            F.App.LoadConfiguration();            // at start: General.cfg's #UserView

            Assert.Equal(2, F.App.MainWnd.GetMDIChilds().Length);
            Assert.Null(F.Frame(C));
            Assert.Equal(new Rectangle(10, 20, 300, 200), F.Frame(A).Bounds);
            Assert.Equal(new Rectangle(350, 40, 250, 180), F.Frame(B).Bounds);
        }

        [Fact]
        public void SaveOverwritesTheSelectedViewAfterConfirmation()
        {
            string file = SaveView("Day", A, new Rectangle(10, 10, 200, 200));
            // Initialize makes the views just written known to the panel before one is selected by
            // name.
            F.Views.Initialize();
            F.Views.UserViewName = "Day";
            F.Frame(A).Bounds = new Rectangle(60, 70, 210, 220);
            // OK confirms overwriting the selected view with the current layout.
            LayoutFixture.Answer(box => LayoutFixture.PressButton(box, "OK"));
            LayoutFixture.Call(F.Views, "SaveButton_Click", null, EventArgs.Empty);
            F.CloseAll();

            F.Views.LoadMDIChilds(file);

            Assert.Equal(new Rectangle(60, 70, 210, 220), F.Frame(A).Bounds);
        }

        /// <summary>
        /// OK deletes both the file and the list entry, Cancel keeps both, and the other view is
        /// always kept.
        /// </summary>
        [Theory]
        [InlineData("OK", false)]
        [InlineData("Cancel", true)]
        public void RemoveDeletesTheSelectedViewWhenConfirmed(string answer, bool kept)
        {
            string file = SaveView("Night", A, new Rectangle(0, 0, 200, 200));
            SaveView("Other", B, new Rectangle(0, 0, 200, 200));
            F.Views.Initialize();
            F.Views.UserViewName = "Night";
            LayoutFixture.Answer(box => LayoutFixture.PressButton(box, answer));

            LayoutFixture.Call(F.Views, "RemoveButton_Click", null, EventArgs.Empty);

            Assert.Equal(kept, File.Exists(file));
            ListBox list = LayoutFixture.Field<ListBox>(F.Views, "FileList");
            Assert.Equal(kept, list.Items.Contains("Night"));
            Assert.Contains("Other", list.Items.Cast());
        }

        [Fact]
        public void PreviousAndNextStepThroughTheViewsInNameOrder()
        {
            // The views are saved out of name order, so the steps follow the names and not the
            // order of creation.
            SaveView("2 b", B, new Rectangle(5, 5, 100, 100));
            SaveView("3 c", C, new Rectangle(5, 5, 100, 100));
            SaveView("1 a", A, new Rectangle(5, 5, 100, 100));
            F.Views.Initialize();
            F.Views.UserViewName = "1 a";
            ComboBox combo = LayoutFixture.Field<ComboBox>(F.Views, "UserviewCombo");

            LayoutFixture.Call(F.Views, "OnLookNextView", null, EventArgs.Empty);
            Assert.Equal("2 b", F.Views.UserViewName);
            Assert.NotNull(F.Frame(B));
            Assert.Equal("2 b", combo.SelectedItem);
            LayoutFixture.Call(F.Views, "OnLookNextView", null, EventArgs.Empty);
            LayoutFixture.Call(F.Views, "OnLookNextView", null, EventArgs.Empty);   // the last stays
            Assert.Equal("3 c", F.Views.UserViewName);
            Assert.NotNull(F.Frame(C));
            LayoutFixture.Call(F.Views, "OnLookPredView", null, EventArgs.Empty);
            LayoutFixture.Call(F.Views, "OnLookPredView", null, EventArgs.Empty);
            LayoutFixture.Call(F.Views, "OnLookPredView", null, EventArgs.Empty);   // the first stays
            Assert.Equal("1 a", F.Views.UserViewName);
            Assert.NotNull(F.Frame(A));
            // Each step replaces the open windows with those of the new view.
            Assert.Null(F.Frame(C));

            combo.SelectedItem = "3 c";                                             // the views combo
            Assert.NotNull(F.Frame(C));
            Assert.Null(F.Frame(A));
        }

        [Fact]
        public void LockTakesCaptionsAndBordersAwayAndUnlockGivesThemBack()
        {
            CChildFrame w = F.Open(A, new Rectangle(20, 20, 300, 200));
            // The values are saved before locking, so unlock is checked against the exact earlier
            // sizes.
            int caption = w.CaptionHeight, border = w.BorderSize;

            LayoutFixture.Call(F.Views, "OnFixateButtonClick", null, EventArgs.Empty);
            Assert.True(F.Views.FixedWindows);
            Assert.Equal(0, w.CaptionHeight);
            Assert.Equal(0, w.BorderSize);
            Assert.Equal(FormBorderStyle.None, F.App.MainWnd.FormBorderStyle);

            LayoutFixture.Call(F.Views, "OnFixateButtonClick", null, EventArgs.Empty);
            Assert.False(F.Views.FixedWindows);
            Assert.Equal(caption, w.CaptionHeight);
            Assert.Equal(border, w.BorderSize);
            Assert.Equal(FormBorderStyle.Sizable, F.App.MainWnd.FormBorderStyle);
        }

        [Fact]
        public void NavigationDragPansTheChildWindows()
        {
            CChildFrame a = F.Open(A, new Rectangle(100, 100, 300, 200));
            CChildFrame b = F.Open(B, new Rectangle(500, 150, 200, 200));
            LayoutFixture.Call(F.Views, "OnNavigateButtonClick", null, EventArgs.Empty);
            ClientScrollPanel nav = null;
            foreach (Form f in Application.OpenForms)
                if (f is ClientScrollPanel) nav = (ClientScrollPanel)f;
            Assert.NotNull(nav);
            Assert.True(nav.Visible);
            // Lets the navigation form lay out and paint before the drag reaches it.
            LayoutFixture.Pump(300);

            // Screen coordinates are used because xdotool moves the real pointer.
            Point p = nav.PointToScreen(new Point(100, 75));
            // This drags 20 pixels left and 10 up. The sleep gives the form time to see the move
            // before the button is released.
            LayoutFixture.Xdotool("mousemove " + p.X + " " + p.Y + " mousedown 1 mousemove " + (p.X - 20) + " " + (p.Y - 10) + " sleep 0.3 mouseup 1");

            // A drag to the left and up moves the windows right and down.
            Assert.True(a.Left > 100 && a.Top > 100);
            // Both windows move by the same offset, so they keep their places relative to each
            // other.
            Assert.Equal(a.Left - 100, b.Left - 500);
            Assert.Equal(a.Top - 100, b.Top - 150);
            nav.Close();
        }
    }

    static class Ext
    {
        /// <summary>
        /// ObjectCollection is only a non-generic collection. This gives Assert.Contains an
        /// IEnumerable&lt;object&gt;.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<object> Cast(this ListBox.ObjectCollection items)
        {
            foreach (object o in items) yield return o;
        }
    }
}
