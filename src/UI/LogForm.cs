/*
 * Shows the application log in a resizable tool window. A log view bound to the root appender
 * fills the area below a toolbar that is docked on top and drives that view.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Mallenom.Diagnostics;
using Mallenom.Diagnostics.Logs;

namespace Recar2.UI {
  internal sealed class LogForm : Form {

    private System.ComponentModel.IContainer components = null;
    private LogView logView1;
    private LogViewToolStrip logViewToolStrip1;

    public LogForm() {
      InitializeComponent();
    }

    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    private void InitializeComponent() {
      this.logView1 = new Mallenom.Diagnostics.Logs.LogView();
      this.logViewToolStrip1 = new Mallenom.Diagnostics.Logs.LogViewToolStrip();
      this.SuspendLayout();
      // 
      // logView1
      // 
      this.logView1.AccessibleRole = System.Windows.Forms.AccessibleRole.List;
      this.logView1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                  | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.logView1.AppenderName = "root";
      this.logView1.CausesValidation = false;
      this.logView1.Location = new System.Drawing.Point(0, 31);
      this.logView1.MinimumSize = new System.Drawing.Size(50, 17);
      this.logView1.Name = "logView1";
      this.logView1.Size = new System.Drawing.Size(610, 233);
      this.logView1.TabIndex = 0;
      // 
      // logViewToolStrip1
      // 
      this.logViewToolStrip1.Dock = System.Windows.Forms.DockStyle.Top;
      this.logViewToolStrip1.Location = new System.Drawing.Point(0, 0);
      this.logViewToolStrip1.LogView = this.logView1;
      this.logViewToolStrip1.MaximumSize = new System.Drawing.Size(1920, 25);
      this.logViewToolStrip1.MinimumSize = new System.Drawing.Size(0, 25);
      this.logViewToolStrip1.Name = "logViewToolStrip1";
      this.logViewToolStrip1.Size = new System.Drawing.Size(610, 25);
      this.logViewToolStrip1.TabIndex = 1;
      // 
      // LogForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(610, 264);
      this.Controls.Add(this.logViewToolStrip1);
      this.Controls.Add(this.logView1);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
      this.Name = "LogForm";
      this.Text = "Лог";
      this.ResumeLayout(false);
    }

    #endregion

  }
}
