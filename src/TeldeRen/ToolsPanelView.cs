/*
 * Provides the WinForms panel form and panel view that the server module registers. The form fills
 * itself with a WPF ElementHost whose content and view model are supplied afterwards by the
 * module.
 */
using DXP;
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Integration;

namespace TeldeRen
{
    public class ToolsPanelForm : ServerPanelForm
    {
        private ElementHost _host;
        private TeldeRen.ViewModel.PanelViewModel _viewmodel;
        public ToolsPanelForm()
        {
            InitializeComponent();
        }

        public void SetHostContent(System.Windows.UIElement content)
        {
            _host.Child = content;
        }

        private void InitializeComponent()
        {
            _host = new System.Windows.Forms.Integration.ElementHost();
            SuspendLayout();
            this._host.Dock = System.Windows.Forms.DockStyle.Fill;
            this._host.Location = new System.Drawing.Point(0, 0);
            this._host.Name = "host";
            this._host.Size = new System.Drawing.Size(300, 300);
            this._host.TabIndex = 0;
            this._host.Child = null;

            // 
            // ToolsPanelForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(120F, 120F);
         
            this.BackColor = Color.FromArgb(82, 82, 82);
            this.ClientSize = new System.Drawing.Size(300, 300);
            this.Controls.Add(this._host);
            this.KeyPreview = true;
            this.Name = "TeldeRen";
            this.Text = "PCB TeldeRen";
            ResumeLayout(false);
            this.VisibleChanged += OnVisibleChanged;
        }

        /// <summary>
        /// Only the shown transition is handled: the view model is marked visible and refreshed,
        /// while hiding the form never resets Visible.
        /// </summary>
        private void OnVisibleChanged(object sender, EventArgs e)
        {
            var form = sender as ServerPanelForm;
            if (form == null)
            {
                return;
            }

            if (form.Visible)
            {
                _viewmodel.Visible = true;
                _viewmodel.Update();
            }
        }

        public void SetViewModel(TeldeRen.ViewModel.PanelViewModel viewmodel)
        {
            _viewmodel = viewmodel;
        }
    }

    public class ToolsPanelView : ServerPanelView
    {
        /// <summary>
        /// Panel name the server module passes to the GUI manager to ask whether this panel is
        /// open.
        /// </summary>
        public const string PanelName = "TeldeRen";
        public const string PanelCaption = "PCB TeldeRen";
        private ServerPanelForm form;

        public ToolsPanelView(ServerPanelForm argFrm, string argViewName, string argCaption)
            : base(argFrm, argViewName, argCaption)
        {
            this.form = argFrm;
        }
    }

}
