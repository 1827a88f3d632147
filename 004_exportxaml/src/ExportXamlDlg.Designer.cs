namespace export_xaml
{
    partial class ExportXamlDlg
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExportXamlDlg));
            this.OK = new System.Windows.Forms.Button();
            this.Cancel = new System.Windows.Forms.Button();
            this.AddRotationScrollbars = new System.Windows.Forms.CheckBox();
            this.AddRotationAnimation = new System.Windows.Forms.CheckBox();
            this.XAxis = new System.Windows.Forms.RadioButton();
            this.YAxis = new System.Windows.Forms.RadioButton();
            this.ZAxis = new System.Windows.Forms.RadioButton();
            this.UseRenderMeshes = new System.Windows.Forms.CheckBox();
            this.UseOriginForRotationCenter = new System.Windows.Forms.CheckBox();
            this.DontShowDialog = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();

            resources.ApplyResources(this.OK, "OK");
            this.OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OK.Name = "OK";
            this.OK.UseVisualStyleBackColor = true;

            resources.ApplyResources(this.Cancel, "Cancel");
            this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Cancel.Name = "Cancel";
            this.Cancel.UseVisualStyleBackColor = true;

            resources.ApplyResources(this.AddRotationScrollbars, "AddRotationScrollbars");
            this.AddRotationScrollbars.Name = "AddRotationScrollbars";
            this.AddRotationScrollbars.UseVisualStyleBackColor = true;
            this.AddRotationScrollbars.CheckedChanged += new System.EventHandler(this.Check_AddRotationScrollbars);

            resources.ApplyResources(this.AddRotationAnimation, "AddRotationAnimation");
            this.AddRotationAnimation.Name = "AddRotationAnimation";
            this.AddRotationAnimation.UseVisualStyleBackColor = true;
            this.AddRotationAnimation.CheckedChanged += new System.EventHandler(this.Check_AddRotationAnimation);

            resources.ApplyResources(this.XAxis, "XAxis");
            this.XAxis.Name = "XAxis";
            this.XAxis.TabStop = true;
            this.XAxis.UseVisualStyleBackColor = true;

            resources.ApplyResources(this.YAxis, "YAxis");
            this.YAxis.Name = "YAxis";
            this.YAxis.TabStop = true;
            this.YAxis.UseVisualStyleBackColor = true;

            resources.ApplyResources(this.ZAxis, "ZAxis");
            this.ZAxis.Name = "ZAxis";
            this.ZAxis.TabStop = true;
            this.ZAxis.UseVisualStyleBackColor = true;

            resources.ApplyResources(this.UseRenderMeshes, "UseRenderMeshes");
            this.UseRenderMeshes.Name = "UseRenderMeshes";
            this.UseRenderMeshes.UseVisualStyleBackColor = true;

            resources.ApplyResources(this.UseOriginForRotationCenter, "UseOriginForRotationCenter");
            this.UseOriginForRotationCenter.Name = "UseOriginForRotationCenter";
            this.UseOriginForRotationCenter.UseVisualStyleBackColor = true;

            resources.ApplyResources(this.DontShowDialog, "DontShowDialog");
            this.DontShowDialog.Name = "DontShowDialog";
            this.DontShowDialog.UseVisualStyleBackColor = true;

            this.AcceptButton = this.OK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.Cancel;
            this.Controls.Add(this.DontShowDialog);
            this.Controls.Add(this.UseOriginForRotationCenter);
            this.Controls.Add(this.ZAxis);
            this.Controls.Add(this.YAxis);
            this.Controls.Add(this.XAxis);
            this.Controls.Add(this.AddRotationAnimation);
            this.Controls.Add(this.AddRotationScrollbars);
            this.Controls.Add(this.UseRenderMeshes);
            this.Controls.Add(this.Cancel);
            this.Controls.Add(this.OK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "ExportXamlDlg";
            this.Load += new System.EventHandler(this.ExportXamlDlg_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Button OK;
        private System.Windows.Forms.Button Cancel;
        public System.Windows.Forms.CheckBox UseRenderMeshes;
        public System.Windows.Forms.CheckBox AddRotationScrollbars;
        public System.Windows.Forms.RadioButton XAxis;
        public System.Windows.Forms.RadioButton YAxis;
        public System.Windows.Forms.RadioButton ZAxis;
        public System.Windows.Forms.CheckBox AddRotationAnimation;
        public System.Windows.Forms.CheckBox UseOriginForRotationCenter;
        public System.Windows.Forms.CheckBox DontShowDialog;
    }
}
