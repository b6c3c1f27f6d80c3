using System;
using System.Windows.Forms;
using SCADATools;
using Xunit;

namespace Layouts.Tests
{
    /// <summary>A plug-in with a settings page: a text box and an Apply button that stores the text.</summary>
    public class PagePlugin : ExternalObject
    {
        readonly string _Node;
        public string Applied;
        public readonly Panel Page = new Panel();
        public readonly TextBox Box = new TextBox();
        public PagePlugin(string node)
        {
            _Node = node;
            Button apply = new Button { Text = "Apply", Top = 30 };
            apply.Click += delegate { Applied = Box.Text; };
            Page.Controls.Add(Box);
            Page.Controls.Add(apply);
        }
        public override Control GetAdjustmentControl() { return Page; }
        public override string GetAdjustmentNodeName() { return _Node; }
    }

    /// <summary>Adjustments → Global settings: the tree of the plug-ins' pages.</summary>
    [Collection("Layouts")]
    public class GlobalSettingsTests
    {
        readonly LayoutFixture F;
        public GlobalSettingsTests(LayoutFixture f) { F = f; }

        [Fact]
        public void EachPluginPageShowsBesideTheTreeAndApplies()
        {
            PagePlugin clock = new PagePlugin("Clock"), sync = new PagePlugin("Time sync");
            F.App.AddExternalObject(clock);
            F.App.AddExternalObject(sync);
            F.App.InitializeExternalObjects(F.App.DirectoryManager.Get("GeneralConfigDir"));
            Assert.Equal(F.App.DirectoryManager.Get("GeneralConfigDir"), clock.Path);

            LayoutFixture.Answer(form =>
            {
                TreeView tree = (TreeView)LayoutFixture.Find(form, c => c is TreeView);
                Assert.Equal("Settings", form.Text);
                TreeNode clockNode = null, syncNode = null;
                foreach (TreeNode n in tree.Nodes)
                {
                    if (n.Text == "Clock") clockNode = n.Nodes[0];
                    if (n.Text == "Time sync") syncNode = n.Nodes[0];
                }
                tree.SelectedNode = clockNode;
                Assert.Same(form, clock.Page.Parent);
                Assert.True(clock.Page.Visible);
                Assert.True(clock.Page.Left > tree.Right);
                tree.SelectedNode = syncNode;
                Assert.False(clock.Page.Visible);
                Assert.True(sync.Page.Visible);
                sync.Box.Text = "every 10 min";
                LayoutFixture.PressButton(sync.Page, "Apply");
                form.Close();
            });
            LayoutFixture.Call(F.App, "GlobalAdjustmentsMenuItem_Click", null, EventArgs.Empty);

            Assert.Equal("every 10 min", sync.Applied);
            Assert.Null(clock.Applied);
        }
    }
}
