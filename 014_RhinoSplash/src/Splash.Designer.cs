using Rhino.UI;
using RhinoWindows.WindowsLocalization;

namespace RhinoSplash
{
  partial class Splash
  {
    /// <summary>
    /// Designer variable used to keep track of non-visual components.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    System.Windows.Forms.Button m_btnClose;
    UpdateAvailableControl m_panel_UpdateAvailable;
    GettingStartedControl m_panel_GettingStarted;
    public ThumbnailView m_ThumbnailView;
    System.Windows.Forms.Panel MainBodyPanel;
    System.Windows.Forms.Label label_copyright;
    System.Windows.Forms.Panel WaitPanel;
    TabPanel m_TabPanel;
    TemplatePanel m_TemplatePanel;
    System.Windows.Forms.ToolTip m_toolTip;
    Thumbnail m_opening_thumbnail;
    System.Windows.Forms.Label label5;
    System.Windows.Forms.ProgressBar progressBar2;
    System.Windows.Forms.Label labelRhinoIsStarting;
    System.Windows.Forms.Label labelTips;
    RssView m_RssTips;
    System.Windows.Forms.Label labelNews;
    RssView m_RssNews;
    System.Windows.Forms.PictureBox logo_image;
    System.Windows.Forms.PictureBox pictureBox2;
    System.Windows.Forms.TextBox m_txtLicenseInfo;
    LicensePanel m_LicensePanel;
    private System.Windows.Forms.PictureBox userAvatarBox;


    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Splash));
      this.MainBodyPanel = new System.Windows.Forms.Panel();
      this.labelRhinoIsStarting = new System.Windows.Forms.Label();
      this.progressBar2 = new System.Windows.Forms.ProgressBar();
      this.logo_image = new System.Windows.Forms.PictureBox();
      this.WaitPanel = new System.Windows.Forms.Panel();
      this.label5 = new System.Windows.Forms.Label();
      this.label_copyright = new System.Windows.Forms.Label();
      this.m_toolTip = new System.Windows.Forms.ToolTip(this.components);
      this.labelTips = new System.Windows.Forms.Label();
      this.labelNews = new System.Windows.Forms.Label();
      this.m_txtLicenseInfo = new System.Windows.Forms.TextBox();
      this.userAvatarBox = new System.Windows.Forms.PictureBox();
      this.pictureBox2 = new System.Windows.Forms.PictureBox();
      this.m_btnClose = new System.Windows.Forms.Button();
      this.m_TabPanel = new RhinoSplash.TabPanel();
      this.m_panel_UpdateAvailable = new RhinoSplash.UpdateAvailableControl();
      this.m_panel_GettingStarted = new RhinoSplash.GettingStartedControl();
      this.m_TemplatePanel = new RhinoSplash.TemplatePanel();
      this.m_ThumbnailView = new RhinoSplash.ThumbnailView();
      this.m_opening_thumbnail = new RhinoSplash.Thumbnail();
      this.m_LicensePanel = new RhinoSplash.LicensePanel();
      this.m_RssTips = new RhinoSplash.RssView();
      this.m_RssNews = new RhinoSplash.RssView();
      this.MainBodyPanel.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.logo_image)).BeginInit();
      this.WaitPanel.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.userAvatarBox)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
      this.SuspendLayout();
      // 
      // MainBodyPanel
      // 
      resources.ApplyResources(this.MainBodyPanel, "MainBodyPanel");
      this.MainBodyPanel.BackColor = System.Drawing.Color.White;
      this.MainBodyPanel.Controls.Add(this.m_panel_UpdateAvailable);
      this.MainBodyPanel.Controls.Add(this.m_panel_GettingStarted);
      this.MainBodyPanel.Controls.Add(this.labelRhinoIsStarting);
      this.MainBodyPanel.Controls.Add(this.progressBar2);
      this.MainBodyPanel.Controls.Add(this.logo_image);
      this.MainBodyPanel.Controls.Add(this.m_TemplatePanel);
      this.MainBodyPanel.Controls.Add(this.m_ThumbnailView);
      this.MainBodyPanel.Controls.Add(this.WaitPanel);
      this.MainBodyPanel.Controls.Add(this.m_LicensePanel);
      this.MainBodyPanel.Name = "MainBodyPanel";
      this.MainBodyPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.MainBodyPanel_Paint);
      this.MainBodyPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.DragForm);
      // 
      // labelRhinoIsStarting
      // 
      resources.ApplyResources(this.labelRhinoIsStarting, "labelRhinoIsStarting");
      this.labelRhinoIsStarting.BackColor = System.Drawing.Color.Transparent;
      this.labelRhinoIsStarting.ForeColor = System.Drawing.Color.Gray;
      this.labelRhinoIsStarting.Name = "labelRhinoIsStarting";
      this.labelRhinoIsStarting.MouseDown += new System.Windows.Forms.MouseEventHandler(this.DragForm);
      // 
      // progressBar2
      // 
      resources.ApplyResources(this.progressBar2, "progressBar2");
      this.progressBar2.MarqueeAnimationSpeed = 30;
      this.progressBar2.Name = "progressBar2";
      this.progressBar2.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
      this.m_toolTip.SetToolTip(this.progressBar2, resources.GetString("progressBar2.ToolTip"));
      this.progressBar2.MouseDown += new System.Windows.Forms.MouseEventHandler(this.DragForm);
      // 
      // logo_image
      // 
      resources.ApplyResources(this.logo_image, "logo_image");
      this.logo_image.Image = global::RhinoSplash.Properties.Resources.RhinoLogo;
      this.logo_image.Name = "logo_image";
      this.logo_image.TabStop = false;
      this.logo_image.MouseMove += new System.Windows.Forms.MouseEventHandler(this.logo_image_MouseMove);
      this.logo_image.MouseUp += new System.Windows.Forms.MouseEventHandler(this.logo_image_MouseUp);
      // 
      // WaitPanel
      // 
      this.WaitPanel.BackColor = System.Drawing.Color.White;
      this.WaitPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.WaitPanel.Controls.Add(this.label5);
      this.WaitPanel.Controls.Add(this.m_opening_thumbnail);
      resources.ApplyResources(this.WaitPanel, "WaitPanel");
      this.WaitPanel.Name = "WaitPanel";
      // 
      // label5
      // 
      resources.ApplyResources(this.label5, "label5");
      this.label5.Name = "label5";
      // 
      // label_copyright
      // 
      resources.ApplyResources(this.label_copyright, "label_copyright");
      this.label_copyright.ForeColor = System.Drawing.Color.DarkGray;
      this.label_copyright.Name = "label_copyright";
      this.label_copyright.MouseDown += new System.Windows.Forms.MouseEventHandler(this.DragForm);
      // 
      // m_toolTip
      // 
      this.m_toolTip.AutoPopDelay = 5000;
      this.m_toolTip.InitialDelay = 350;
      this.m_toolTip.ReshowDelay = 100;
      this.m_toolTip.ShowAlways = true;
      // 
      // labelTips
      // 
      resources.ApplyResources(this.labelTips, "labelTips");
      this.labelTips.ForeColor = System.Drawing.Color.Black;
      this.labelTips.Name = "labelTips";
      this.labelTips.MouseDown += new System.Windows.Forms.MouseEventHandler(this.DragForm);
      // 
      // labelNews
      // 
      resources.ApplyResources(this.labelNews, "labelNews");
      this.labelNews.ForeColor = System.Drawing.Color.Black;
      this.labelNews.Name = "labelNews";
      this.labelNews.MouseDown += new System.Windows.Forms.MouseEventHandler(this.DragForm);
      // 
      // m_txtLicenseInfo
      // 
      resources.ApplyResources(this.m_txtLicenseInfo, "m_txtLicenseInfo");
      this.m_txtLicenseInfo.BackColor = System.Drawing.Color.WhiteSmoke;
      this.m_txtLicenseInfo.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.m_txtLicenseInfo.ForeColor = System.Drawing.Color.DarkGray;
      this.m_txtLicenseInfo.Name = "m_txtLicenseInfo";
      this.m_txtLicenseInfo.ReadOnly = true;
      this.m_txtLicenseInfo.TabStop = false;
      this.m_txtLicenseInfo.TextChanged += new System.EventHandler(this.m_txtLicenseInfo_TextChanged);
      this.m_txtLicenseInfo.MouseEnter += new System.EventHandler(this.m_txtLicenseInfo_MouseEnter);
      this.m_txtLicenseInfo.MouseLeave += new System.EventHandler(this.m_txtLicenseInfo_MouseLeave);
      // 
      // userAvatarBox
      // 
      resources.ApplyResources(this.userAvatarBox, "userAvatarBox");
      this.userAvatarBox.Name = "userAvatarBox";
      this.userAvatarBox.TabStop = false;
      // 
      // pictureBox2
      // 
      this.pictureBox2.Image = global::RhinoSplash.Properties.Resources.Rhino_Title_Block;
      resources.ApplyResources(this.pictureBox2, "pictureBox2");
      this.pictureBox2.Name = "pictureBox2";
      this.pictureBox2.TabStop = false;
      // 
      // m_btnClose
      // 
      resources.ApplyResources(this.m_btnClose, "m_btnClose");
      this.m_btnClose.BackColor = System.Drawing.Color.Transparent;
      this.m_btnClose.FlatAppearance.BorderColor = System.Drawing.Color.WhiteSmoke;
      this.m_btnClose.FlatAppearance.BorderSize = 0;
      this.m_btnClose.FlatAppearance.MouseDownBackColor = System.Drawing.Color.WhiteSmoke;
      this.m_btnClose.FlatAppearance.MouseOverBackColor = System.Drawing.Color.WhiteSmoke;
      this.m_btnClose.Name = "m_btnClose";
      this.m_btnClose.TabStop = false;
      this.m_btnClose.UseVisualStyleBackColor = false;
      this.m_btnClose.Click += new System.EventHandler(this.m_btnClose_Click);
      this.m_btnClose.MouseEnter += new System.EventHandler(this.m_btnClose_MouseEnter);
      this.m_btnClose.MouseLeave += new System.EventHandler(this.m_btnClose_MouseLeave);
      // 
      // m_TabPanel
      // 
      this.m_TabPanel.ActiveTab = RhinoSplash.Tabs.None;
      resources.ApplyResources(this.m_TabPanel, "m_TabPanel");
      this.m_TabPanel.BackColor = System.Drawing.Color.WhiteSmoke;
      this.m_TabPanel.Name = "m_TabPanel";
      this.m_TabPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.DragForm);
      // 
      // m_panel_UpdateAvailable
      // 
      resources.ApplyResources(this.m_panel_UpdateAvailable, "m_panel_UpdateAvailable");
      this.m_panel_UpdateAvailable.BackColor = System.Drawing.Color.Transparent;
      this.m_panel_UpdateAvailable.Name = "m_panel_UpdateAvailable";
      this.m_panel_UpdateAvailable.MouseDown += new System.Windows.Forms.MouseEventHandler(this.DragForm);
      // 
      // m_panel_GettingStarted
      // 
      this.m_panel_GettingStarted.BackColor = System.Drawing.Color.Transparent;
      resources.ApplyResources(this.m_panel_GettingStarted, "m_panel_GettingStarted");
      this.m_panel_GettingStarted.Name = "m_panel_GettingStarted";
      this.m_panel_GettingStarted.MouseDown += new System.Windows.Forms.MouseEventHandler(this.DragForm);
      // 
      // m_TemplatePanel
      // 
      this.m_TemplatePanel.BackColor = System.Drawing.Color.Transparent;
      resources.ApplyResources(this.m_TemplatePanel, "m_TemplatePanel");
      this.m_TemplatePanel.Name = "m_TemplatePanel";
      // 
      // m_ThumbnailView
      // 
      resources.ApplyResources(this.m_ThumbnailView, "m_ThumbnailView");
      this.m_ThumbnailView.BackColor = System.Drawing.Color.Transparent;
      this.m_ThumbnailView.Name = "m_ThumbnailView";
      // 
      // m_opening_thumbnail
      // 
      resources.ApplyResources(this.m_opening_thumbnail, "m_opening_thumbnail");
      this.m_opening_thumbnail.BackColor = System.Drawing.Color.White;
      this.m_opening_thumbnail.Filename = "";
      this.m_opening_thumbnail.Index = -1;
      this.m_opening_thumbnail.Name = "m_opening_thumbnail";
      // 
      // m_LicensePanel
      // 
      resources.ApplyResources(this.m_LicensePanel, "m_LicensePanel");
      this.m_LicensePanel.BackColor = System.Drawing.Color.Transparent;
      this.m_LicensePanel.Name = "m_LicensePanel";
      this.m_LicensePanel.Subtitle = "from the license manager.\r\nPlease wait...";
      this.m_LicensePanel.Title = "Retrieving license";
      this.m_LicensePanel.TitleColor = System.Drawing.Color.Green;
      // 
      // m_RssTips
      // 
      resources.ApplyResources(this.m_RssTips, "m_RssTips");
      this.m_RssTips.Name = "m_RssTips";
      // 
      // m_RssNews
      // 
      resources.ApplyResources(this.m_RssNews, "m_RssNews");
      this.m_RssNews.Name = "m_RssNews";
      // 
      // Splash
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.Color.WhiteSmoke;
      this.ControlBox = false;
      this.Controls.Add(this.userAvatarBox);
      this.Controls.Add(this.m_txtLicenseInfo);
      this.Controls.Add(this.pictureBox2);
      this.Controls.Add(this.m_btnClose);
      this.Controls.Add(this.m_TabPanel);
      this.Controls.Add(this.MainBodyPanel);
      this.Controls.Add(this.labelTips);
      this.Controls.Add(this.m_RssTips);
      this.Controls.Add(this.labelNews);
      this.Controls.Add(this.m_RssNews);
      this.Controls.Add(this.label_copyright);
      this.DoubleBuffered = true;
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
      this.Name = "Splash";
      this.Opacity = 0D;
      this.ShowInTaskbar = false;
      this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
      this.Deactivate += new System.EventHandler(this.Splash_Deactivate);
      this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Splash_FormClosed);
      this.Load += new System.EventHandler(this.Splash_Load);
      this.Shown += new System.EventHandler(this.Splash_Shown);
      this.Paint += new System.Windows.Forms.PaintEventHandler(this.Splash_Paint);
      this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Splash_KeyDown);
      this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.DragForm);
      this.MainBodyPanel.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.logo_image)).EndInit();
      this.WaitPanel.ResumeLayout(false);
      this.WaitPanel.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.userAvatarBox)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion

  }
}
