/*
 * A panel of six buttons for editing discriber animations, covering object add, remove and insert,
 * row removal, and state add and activate. Every click is turned into a fixed English operation
 * string and raised through OperationStarted. The panel does no work itself; subscribers decide
 * what each string means. The constructor lines the buttons up left to right, and OnSizeChanged
 * later stretches them to the panel's size.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace NormeVia.DoingDiscriber {
  public class DiscriberAnimationControlPanel : Panel {
    /// <summary>
    /// Handlers receive one of "Add object", "Remove object", "Insert object", "Remove row", "Add
    /// state" or "Activate state". They must match these exact, unlocalized strings, even though
    /// some button captions are localized.
    /// </summary>
    public delegate void OperationStartedDelegate(string operation);
    public event OperationStartedDelegate OperationStarted {
      add {
        _OperationStarted += value;
      }
      remove {
        _OperationStarted -= value;
      }
    }
    /// <summary>
    /// Backing field for the explicit event accessors. It stays null until the first handler is
    /// added, so FireOperationStarted checks it before invoking.
    /// </summary>
    private OperationStartedDelegate _OperationStarted = null;

    /// <summary>
    /// The buttons are created in field initializers, so they already exist when the constructor
    /// body positions them.
    /// </summary>
    private Button _AddAnimationObjectBtn = new Button();
    private Button _RemoveAnimationObjectBtn = new Button();
    private Button _InsertAnimationObjectBtn = new Button();
    private Button _RemoveRow = new Button();
    private Button _AddSate = new Button();
    private Button _ActivateState = new Button();

    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Each button's initial Left is the previous button's Right plus 5, using the default button
    /// width, until the first resize sets real widths. The buttons must be set up in this order
    /// because each position depends on the one before it.
    /// </summary>
    public DiscriberAnimationControlPanel() {
      InitializeComponent();

      _AddAnimationObjectBtn.BackColor = Color.RoyalBlue;
      _AddAnimationObjectBtn.ForeColor = Color.White;
      _AddAnimationObjectBtn.Left = 10;
      _AddAnimationObjectBtn.Top = 5;
      _AddAnimationObjectBtn.Visible = true;
      _AddAnimationObjectBtn.Text = "+";
      _AddAnimationObjectBtn.Click+=new EventHandler(_AddAnimationObjectBtn_Click);

      _RemoveAnimationObjectBtn.BackColor = Color.RoyalBlue;
      _RemoveAnimationObjectBtn.ForeColor = Color.White;
      _RemoveAnimationObjectBtn.Left = _AddAnimationObjectBtn.Right + 5;
      _RemoveAnimationObjectBtn.Top = 5;
      _RemoveAnimationObjectBtn.Visible = true;
      _RemoveAnimationObjectBtn.Text = "-";
      _RemoveAnimationObjectBtn.Click += new EventHandler(_RemoveAnimationObjectBtn_Click);

      _InsertAnimationObjectBtn.BackColor = Color.RoyalBlue;
      _InsertAnimationObjectBtn.ForeColor = Color.White;
      _InsertAnimationObjectBtn.Left = _RemoveAnimationObjectBtn.Right + 5;
      _InsertAnimationObjectBtn.Top = 5;
      _InsertAnimationObjectBtn.Visible = true;
      _InsertAnimationObjectBtn.Text = CLanguageSupport._G("Ins");
      _InsertAnimationObjectBtn.Click += new EventHandler(_InsertAnimationObjectBtn_Click);

      _RemoveRow.BackColor = Color.RoyalBlue;
      _RemoveRow.ForeColor = Color.White;
      _RemoveRow.Left = _InsertAnimationObjectBtn.Right + 5;
      _RemoveRow.Top = 5;
      _RemoveRow.Visible = true;
      _RemoveRow.Text = "X";
      _RemoveRow.Click += new EventHandler(_RemoveRow_Click);

      _AddSate.BackColor = Color.RoyalBlue;
      _AddSate.ForeColor = Color.White;
      _AddSate.Left = _RemoveRow.Right + 5;
      _AddSate.Top = 5;
      _AddSate.Visible = true;
      _AddSate.Text = CLanguageSupport._G("Add");
      _AddSate.Click += new EventHandler(_AddSate_Click);

      _ActivateState.BackColor = Color.RoyalBlue;
      _ActivateState.ForeColor = Color.White;
      _ActivateState.Left = _AddSate.Right + 5;
      _ActivateState.Top = 5;
      _ActivateState.Visible = true;
      _ActivateState.Text = CLanguageSupport._G("Activate");
      _ActivateState.Click += new EventHandler(_ActivateState_Click);

      Controls.Add(_AddAnimationObjectBtn);
      Controls.Add(_RemoveAnimationObjectBtn);
      Controls.Add(_InsertAnimationObjectBtn);
      Controls.Add(_RemoveRow);
      Controls.Add(_AddSate);
      Controls.Add(_ActivateState);


    }

    void _ActivateState_Click(object sender, EventArgs e) {
      FireOperationStarted("Activate state");
    }

    void _AddSate_Click(object sender, EventArgs e) {
      FireOperationStarted("Add state");
    }

    void _RemoveRow_Click(object sender, EventArgs e) {
      FireOperationStarted("Remove row");
    }

    void _InsertAnimationObjectBtn_Click(object sender, EventArgs e) {
      FireOperationStarted("Insert object");
    }

    void _RemoveAnimationObjectBtn_Click(object sender, EventArgs e) {
      FireOperationStarted("Remove object");
    }

    void _AddAnimationObjectBtn_Click(object sender, EventArgs e) {
      FireOperationStarted("Add object");
    }

    /// <summary>
    /// Each button gets one seventh of the client width, with 5 px gaps. For a ClientSize of
    /// 700x40, the widths are all 100 and the Lefts are 5, 110, 215, 320, 425 and 530. The last
    /// button ends at 630, leaving 70 px free, and every height is 40 - 5 = 35.
    /// </summary>
    protected override void OnSizeChanged(EventArgs e) {
      base.OnSizeChanged(e);
      if (_AddAnimationObjectBtn == null) {
        return;
      }
      var sz = ClientSize;
      _AddAnimationObjectBtn.Left = 5;
      _AddAnimationObjectBtn.Width = sz.Width / 7;
      // Every button's height is measured from the first button's Top (5), so all of them span
      // from y = 5 to the panel's bottom edge.
      _AddAnimationObjectBtn.Height = sz.Height - _AddAnimationObjectBtn.Top;

      _RemoveAnimationObjectBtn.Left = _AddAnimationObjectBtn.Right + 5;
      _RemoveAnimationObjectBtn.Width = sz.Width / 7;
      _RemoveAnimationObjectBtn.Height = sz.Height - _AddAnimationObjectBtn.Top;

      _InsertAnimationObjectBtn.Left = _RemoveAnimationObjectBtn.Right + 5;
      _InsertAnimationObjectBtn.Width = sz.Width / 7;
      _InsertAnimationObjectBtn.Height = sz.Height - _AddAnimationObjectBtn.Top;

      _RemoveRow.Left = _InsertAnimationObjectBtn.Right + 5;
      _RemoveRow.Width = sz.Width / 7;
      _RemoveRow.Height = sz.Height - _AddAnimationObjectBtn.Top;

      _AddSate.Left = _RemoveRow.Right + 5;
      _AddSate.Width = sz.Width / 7;
      _AddSate.Height = sz.Height - _AddAnimationObjectBtn.Top;

      _ActivateState.Left = _AddSate.Right + 5;
      _ActivateState.Width = sz.Width / 7;
      _ActivateState.Height = sz.Height - _AddAnimationObjectBtn.Top;

    }

    /// <summary>
    /// Handlers run synchronously within the button's Click handler, in subscription order, before
    /// the click returns.
    /// </summary>
    private void FireOperationStarted(string op) {
      if (_OperationStarted != null) {
        _OperationStarted(op);
      }
    }

    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Only creates the container that Dispose releases; the buttons are built by hand in the
    /// constructor.
    /// </summary>
    private void InitializeComponent() {
      components = new System.ComponentModel.Container();
    }
  }
}
