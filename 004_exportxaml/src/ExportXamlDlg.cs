/*
 * Options dialog for the XAML export, filled from constructor arguments and kept consistent while
 * the user edits it. The constructor sets each control from its argument, disables the axis
 * buttons and the rotation-center box, then enables them again according to the rotation mode. The
 * two CheckedChanged handlers keep the scrollbar and animation options from both being checked,
 * and enable the axis and origin controls only while a mode that uses them is on. Load then
 * localizes the form.
 */
using System;
using System.Windows.Forms;

using Rhino;
using Rhino.Geometry;
using Rhino.Display;
using RhinoWindows.WindowsLocalization;

namespace export_xaml
{
    public partial class ExportXamlDlg : System.Windows.Forms.Form
    {
        public Int32 AddRotation;
        #region Constructor
        public ExportXamlDlg(bool bUseRenderMeshes, Int32 addRotation, Int32 rotationAxis, bool useOrigin, bool bDontShowDialog) : base()
        {
            InitializeComponent();

            this.UseRenderMeshes.Checked = bUseRenderMeshes;

            // Values 0, 1 and 2 select X, Y and Z; any other value leaves no axis button checked.
            switch (rotationAxis)
            {
                case 0:
                    this.XAxis.Checked = true;
                    break;
                case 1:
                    this.YAxis.Checked = true;
                    break;
                case 2:
                    this.ZAxis.Checked = true;
                    break;
            }

            // These are disabled first, so the mode branch below only has to enable what its mode
            // uses.
            this.XAxis.Enabled = false;
            this.YAxis.Enabled = false;
            this.ZAxis.Enabled = false;

            this.UseOriginForRotationCenter.Checked = useOrigin;
            this.UseOriginForRotationCenter.Enabled = false;

            this.DontShowDialog.Checked = bDontShowDialog;

            // Mode 1 is scrollbars and 2 is animation; any other value leaves both unchecked and
            // the dependent controls disabled.
            if (1 == addRotation)
            {
                this.AddRotationScrollbars.Checked = true;
                this.UseOriginForRotationCenter.Enabled = true;
            }
            else if (2 == addRotation)
            {
                this.UseOriginForRotationCenter.Enabled = true;
                this.AddRotationAnimation.Checked = true;
                this.XAxis.Enabled = true;
                this.YAxis.Enabled = true;
                this.ZAxis.Enabled = true;
            }
        }
        #endregion
        private void Check_AddRotationAnimation(object sender, EventArgs e)
        {
            if (this.AddRotationAnimation.Checked == false)
            {
                this.XAxis.Enabled = false;
                this.YAxis.Enabled = false;
                this.ZAxis.Enabled = false;
                // The origin box stays enabled while scrollbars is still checked, since that mode
                // also uses a rotation center.
                if (this.AddRotationScrollbars.Checked == false)
                    this.UseOriginForRotationCenter.Enabled = false;
            }
            else
            {
                this.UseOriginForRotationCenter.Enabled = true;
                // Unchecking scrollbars raises its handler, which keeps the origin box enabled
                // because animation is already checked.
                this.AddRotationScrollbars.Checked = false;
                this.XAxis.Enabled = true;
                this.YAxis.Enabled = true;
                this.ZAxis.Enabled = true;
            }
        }

        private void Check_AddRotationScrollbars(object sender, EventArgs e)
        {
            if (this.AddRotationScrollbars.Checked == true)
            {
                this.UseOriginForRotationCenter.Enabled = true;
                // Unchecking animation raises its handler, which disables the axes but keeps the
                // origin box enabled because scrollbars is now checked.
                this.AddRotationAnimation.Checked = false;
            }
            else if (this.AddRotationAnimation.Checked == false)
                this.UseOriginForRotationCenter.Enabled = false;
        }

        private void ExportXamlDlg_Load(object sender, EventArgs e)
        {
            this.LocalizeForm();
        }
    }
}
