using TalvaRel.AutoUpdate;
using TalvaRel.ComponentModel;
using TalvaRel.ComponentModel.Design;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using TalvaRel.Windows.Forms.AutoUpdate.Configuration;


namespace TalvaRel.Windows.Forms.AutoUpdate
{
    /// <summary>
    /// The MsiUpdateNotifier class provides functionality to subscribe to Msi updates with user notification.
    /// </summary>
    [ToolboxItem(true), DesignerCategory("TalvaRel"), System.Drawing.ToolboxBitmap(typeof(MsiUpdateNotifier), "TalvaRel.Windows.Forms.AutoUpdate.MsiUpdateNotifier.ico"), System.ComponentModel.Designer(typeof(ComponentParentFormPersisterDesigner))]
    public class MsiUpdateNotifier : System.ComponentModel.Component, System.ComponentModel.ISynchronizeInvoke, iComponentParentFormContainer
    {
        #region Class Memebers

        [DllImport("user32.dll", EntryPoint = "DestroyIcon", BestFitMapping = false, ThrowOnUnmappableChar = false)]
        private static extern bool DestroyIcon(IntPtr href);
        [Category("Component"), Description("The Parent Form of the control."), DefaultValue(null), Browsable(false)]
        public System.Windows.Forms.Form Parent
        {
            get
            {
                // At design time the parent is taken from the designer's root component, if that
                // component is a Form.
                if (parent == null && DesignMode)
                {
                    System.ComponentModel.Design.IDesignerHost host = this.GetService(typeof(System.ComponentModel.Design.IDesignerHost)) as System.ComponentModel.Design.IDesignerHost;
                    if (host != null) { parent = host.RootComponent as Form; }
                }
                return parent;
            }
            set
            {
                if (!DesignMode) //Runtime
                {
                    if (value == null)
                    {
                        throw new InvalidOperationException("The Parent property can not be null.");
                    }

                    // At runtime Parent can be assigned only once. Assigning the same form again
                    // is allowed.
                    if (parent != null && parent != value)
                    {
                        throw new InvalidCastException("The Parent property may not be altered after initial assignment.");
                    }
                    parent = value;
                }
                else //Design
                {
                    this.parent = value;
                }
            }
        }
        [Category("Component"), Description("The Title of the Update Notifier."), DefaultValue(null)]
        public string Title
        {
            get
            {
                // An empty title is reported as null, which matches DefaultValue(null).
                if (!string.IsNullOrEmpty(this.title)) { return this.title; }
                else { return null; }
            }
            set
            {
                this.title = value;
            }
        }
        [Category("Component"), Description("The Upgrade Code of the Msi."), DefaultValue(null), TypeConverter(typeof(System.Guid)), RefreshProperties(RefreshProperties.All)]
        public string UpgradeCode
        {
            get
            {
                if (this.upgradeCode != Guid.Empty)
                {
                    // The GUID is returned in braces and upper case, for example
                    // "{XXXXXXXX-XXXX-XXXX-XXXX-XXXXXXXXXXXX}".
                    return this.upgradeCode.ToString("B").ToUpper();
                }
                else { return null; }
            }
            set
            {
                // Changing this recreates msiUpdater, which the running download worker uses.
                if (bgwDownloadUpdate.IsBusy) { throw new InvalidOperationException("Can't change property value while background worker is busy."); }

                if (string.IsNullOrEmpty(value))
                {
                    this.upgradeCode = Guid.Empty;
                }
                else
                {
                    // new Guid throws FormatException on malformed text. The updater is rebuilt
                    // only when the value actually changes.
                    if (this.upgradeCode != new Guid(value))
                    {
                        this.upgradeCode = new Guid(value);
                        InitializeUpdater();
                    }
                }
            }
        }
        [Category("Component"), Description("The Url for the Update."), DefaultValue(null), TypeConverter(typeof(Uri)), RefreshProperties(RefreshProperties.All)]
        public string UpdateUrl
        {
            get
            {
                if (this.updateUrl != null)
                {
                    return this.updateUrl.OriginalString;
                }
                else { return null; }
            }
            set
            {
                if (bgwDownloadUpdate.IsBusy) { throw new InvalidOperationException("Can't change property value while background worker is busy."); }

                if (string.IsNullOrEmpty(value))
                {
                    this.updateUrl = null;
                }
                else
                {
                    // A relative or malformed value throws UriFormatException. Uri equality
                    // compares by value, so setting the same address again does nothing.
                    if (this.updateUrl != new Uri(value, UriKind.Absolute))
                    {
                        this.updateUrl = new Uri(value);
                        InitializeUpdater();
                    }
                }
            }
        }
        [Category("Component"), Description("The time, in seconds, before the Updater enquires about an available update."), DefaultValue(1800)]
        public int Interval
        {
            get
            {
                const decimal MSEC_TO_SEC = 1000;
                // The timer stores milliseconds, and the division truncates. For example, 1500 ms
                // reads as 1 s.
                return (int)decimal.Divide(this.tmrUpdatePooler.Interval, MSEC_TO_SEC);
            }
            set
            {
                const decimal SEC_TO_MSEC = 1000;
                // 1800 s becomes 1,800,000 ms. Timer.Interval rejects zero or negative values. The
                // cast to int throws OverflowException above 2,147,483 s.
                this.tmrUpdatePooler.Interval = (int)decimal.Multiply(value, SEC_TO_MSEC);
            }
        }
        [Category("Component"), Description("Enable or Disable the AutoUpdate pooler."), DefaultValue(false)]
        public bool Enabled
        {
            get
            {
                return this.enabled;
            }
            set
            {
                this.enabled = value;

                //Don't run while in design mode
                if (!DesignMode)
                {
                    //If value is true pool for update immediately.
                    if (this.enabled)
                    {
                        // Enabling starts a check right away on a worker thread instead of waiting
                        // a full interval. Errors raised while starting the check are ignored.
                        try { this.CheckForUpdateAsync(); }
                        catch { }
                    }
                    else
                    {
                        // Disabling also detaches the click and hover handlers from the tray icon.
                        RemoveNotifyHandlers();
                    }

                    // The timer runs only outside design mode.
                    this.tmrUpdatePooler.Enabled = this.enabled;
                }
            }
        }
        [Browsable(false)]
        public bool InvokeRequired
        {
            get
            {
                // This needs Parent to be set, like Invoke and BeginInvoke.
                if (this.parent == null) { throw new NullReferenceException("Null Parent Form reference."); }
                return this.parent.InvokeRequired;
            }
        }



        private System.Windows.Forms.Form parent;
        private Icon icon;
        private Uri updateUrl;
        private Guid upgradeCode;
        private bool enabled;
        private bool pooling;
        private bool actionRequired;
        private string title = string.Empty;
        private MsiUpdater msiUpdater;
        private object objLock = new object();
        private ConfigurationSection configSection;
        private System.Windows.Forms.Timer tmrUpdatePooler;
        private NotifyIcon notifyIcon;
        private System.ComponentModel.BackgroundWorker bgwDownloadUpdate;
        private ToolTipIcon messageIcon;
        private string message = string.Empty;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// This is the balloon display time in milliseconds, 15 seconds.
        /// </summary>
        private const int balloonTipTimeout = 15000;

        #endregion

        public MsiUpdateNotifier()
        {
            InitializeComponent();
            InitializeUpdater();
        }
        /// <summary>
        /// The MsiUpdateNotifier class provides functionality to subscribe to Msi updates with user notification on parent windows form container.
        /// </summary>
        public MsiUpdateNotifier(System.ComponentModel.IContainer container)
            : this()
        {
            if (container != null) { container.Add(this); }
        }
        /// <summary>
        /// Initializes the Updater Components
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MsiUpdateNotifier));
            this.tmrUpdatePooler = new System.Windows.Forms.Timer(this.components);
            this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
            // Mono's NotifyIcon does not add itself to the container it is given; added here, it is
            // disposed with this component on the UI thread, not hidden by its finalizer.
            if (Type.GetType("Mono.Runtime") != null) { this.components.Add(this.notifyIcon); }
            this.bgwDownloadUpdate = new System.ComponentModel.BackgroundWorker();

            this.tmrUpdatePooler.Interval = 1800000;
            this.tmrUpdatePooler.Tick += new System.EventHandler(this.tmrUpdatePooler_Tick);

            this.bgwDownloadUpdate.WorkerReportsProgress = true;
            this.bgwDownloadUpdate.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bgwDownloadUpdate_DoWork);
            this.bgwDownloadUpdate.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bgwDownloadUpdate_RunWorkerCompleted);
            this.bgwDownloadUpdate.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.bgwDownloadUpdate_ProgressChanged);
        }

        #region PRIVATE METHODS

        /// <summary>
        /// Initializes the Title, Url, and Code from Configuration
        /// </summary>
        private void InitializeConfiguration()
        {
            try
            {
                // Configuration fills only the values that are still empty, so values set through
                // the properties take precedence. A malformed GUID or URL in the configuration is
                // ignored.
                this.configSection = ConfigurationSection.Section;

                if (this.configSection != null)
                {
                    if (string.IsNullOrEmpty(this.title) && !string.IsNullOrEmpty(this.configSection.Title))
                    {
                        this.title = this.configSection.Title;
                    }
                    if (this.upgradeCode == Guid.Empty && !string.IsNullOrEmpty(this.configSection.UpgradeCode))
                    {
                        this.upgradeCode = new Guid(this.configSection.UpgradeCode);
                    }
                    if (this.updateUrl == null && !string.IsNullOrEmpty(this.configSection.UpdateUrl))
                    {
                        this.updateUrl = new Uri(this.configSection.UpdateUrl);
                    }
                }
            }
            catch (Exception)
            { }
        }
        /// <summary>
        /// Initializes the Updater Component and Title
        /// </summary>
        private void InitializeUpdater()
        {
            // Configuration is applied before the updater is built, so configured code and URL
            // values are used.
            this.InitializeConfiguration();

            //Initialize updater
            try
            {
                //Remove previous event handler.
                if (this.msiUpdater != null)
                {
                    // The old updater is unsubscribed so its progress events no longer reach
                    // bgwDownloadUpdate.
                    this.msiUpdater.ProgressChanged -= new TalvaRel.AutoUpdate.Updater.ProgressChangedEventHandler(this.msiUpdater_ProgressChanged);
                    this.msiUpdater = null;
                }

                //Create Updater
                if (this.updateUrl != null && this.upgradeCode != Guid.Empty)
                {
                    this.msiUpdater = new MsiUpdater(this.upgradeCode, this.updateUrl);
                    this.msiUpdater.ProgressChanged += new TalvaRel.AutoUpdate.Updater.ProgressChangedEventHandler(this.msiUpdater_ProgressChanged);
                }
            }
            catch (Exception)
            { }

            //Initialize title
            this.InitializeTitle();

            //Initialize icon
            try
            {
                if (!DesignMode)
                {
                    // The tray icon comes from a resource embedded next to this type. The same
                    // Icon instance is restored after each download.
                    this.icon = new Icon(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(typeof(MsiUpdateNotifier), "MsiUpdateNotifier.ico"));
                    if (this.icon != null)
                    {
                        this.notifyIcon.Icon = this.icon;
                    }
                    if (!string.IsNullOrEmpty(this.title))
                    {
                        this.notifyIcon.Text = this.title;
                    }
                }
            }
            catch (Exception)
            { }
        }
        /// <summary>
        /// Initializes the Update Title
        /// </summary>
        private void InitializeTitle()
        {
            try
            {
                if (DesignMode)
                {
                    // At design time only the bare product name is taken, without a version, and
                    // an existing title is kept.
                    if (this.msiUpdater != null && !string.IsNullOrEmpty(this.msiUpdater.ProductName) && string.IsNullOrEmpty(this.title))
                    {
                        this.title = this.msiUpdater.ProductName;
                    }
                }
                else
                {
                    if (this.msiUpdater != null && !string.IsNullOrEmpty(this.msiUpdater.ProductName))
                    {
                        if (string.IsNullOrEmpty(this.title) || this.title == this.msiUpdater.ProductName)
                        {
                            // This produces a title such as "ProductName v.1.2.3". CurrentVersion
                            // may be null, which leaves "ProductName v.".
                            this.title = this.msiUpdater.ProductName + " v." + this.msiUpdater.CurrentVersion?.ToString();
                        }
                        else if (!string.IsNullOrEmpty(this.title) && title.StartsWith(this.msiUpdater.ProductName))
                        {
                            // This matches " v." followed by two or three dot-separated groups of
                            // 1 to 4 digits, such as " v.1.2" or " v.1.20.300". The search below
                            // starts at the end of the product name, so digits inside the name are
                            // not matched.
                            Regex versionTrimRegex = new Regex(@"(\sv\.){1}((\d{1,4})(((?<=\d{1,4})(\.{1})(?=\d{1,4})((\d{1,4})){1})){1,2})");
                            if (versionTrimRegex.IsMatch(this.title, this.msiUpdater.ProductName.Length)) { this.title = this.title.Replace(versionTrimRegex.Match(this.title, this.msiUpdater.ProductName.Length).Value, string.Empty); }
                            this.title = this.msiUpdater.ProductName + " v." + this.msiUpdater.CurrentVersion?.ToString();
                        }
                    }
                }
            }
            catch (Exception)
            { }
        }
        /// <summary>
        /// Shows the notification balloon.
        /// </summary>
        private void ShowBalloonTip()
        {
            // This is the fallback when neither the property, the configuration nor the updater
            // supplied a title. It is stored in the field, so later balloons reuse it.
            if (string.IsNullOrEmpty(this.title)) { this.title = "*" + Application.ProductName + " v." + Application.ProductVersion; }

            // Callers run on background threads (PoolForUpdate through bw_DoWork) as well as on
            // the UI thread. Marshalling through the parent form covers both cases, but it needs
            // Parent to be set, otherwise Invoke throws.
            this.Invoke(new MethodInvoker(() =>
            {
                // Mono shows the balloon as a window that takes the keyboard focus, and a click
                // into the form does not take it back; so the control that had it gets it back.
                Control focused = Type.GetType("Mono.Runtime") != null ? Application.OpenForms.Cast<Control>().FirstOrDefault(f => f.ContainsFocus) : null;
                while (focused != null && !focused.Focused) { focused = focused.Controls.Cast<Control>().FirstOrDefault(c => c.ContainsFocus); }
                this.notifyIcon.Visible = true;
                this.notifyIcon.Text = this.title;
                this.notifyIcon.ShowBalloonTip(MsiUpdateNotifier.balloonTipTimeout, this.title, this.message, this.messageIcon);
                if (focused != null) { focused.Focus(); }
            }));
        }
        /// <summary>
        /// Shows the notification balloon.
        /// </summary>
        private void ShowBalloonTip(string message)
        {
            this.message = message;
            this.ShowBalloonTip();
        }
        /// <summary>
        /// Shows the notification balloon.
        /// </summary>
        private void ShowBalloonTip(string message, ToolTipIcon icon)
        {
            this.message = message;
            this.messageIcon = icon;
            this.ShowBalloonTip();
        }
        /// <summary>
        /// Removes all event handlers for the system tray icon.
        /// </summary>
        private void RemoveNotifyHandlers()
        {
            // Removing a delegate that is not attached does nothing. Calling this before attaching
            // handlers ensures at most one set of handlers responds to a click.
            this.notifyIcon.MouseMove -= new System.Windows.Forms.MouseEventHandler(this.notifyIcon_MouseMove);
            this.notifyIcon.DoubleClick -= new System.EventHandler(this.notifyIconClicked_Retry);
            this.notifyIcon.BalloonTipClicked -= new System.EventHandler(this.notifyIconClicked_Retry);

            this.notifyIcon.DoubleClick -= new System.EventHandler(this.notifyIconClicked_Download);
            this.notifyIcon.BalloonTipClicked -= new System.EventHandler(this.notifyIconClicked_Download);

            this.notifyIcon.DoubleClick -= new System.EventHandler(this.notifyIconClicked_Update);
            this.notifyIcon.BalloonTipClicked -= new System.EventHandler(this.notifyIconClicked_Update);
        }
        /// <summary>
        /// Draws a donut icon showing a progress indicator.
        /// </summary>
        private void DrawProgressIcon(int progress)
        {
            decimal progressAV;
            Bitmap iconBitmap = this.icon.ToBitmap();
            Graphics iconBitmapGraphician = Graphics.FromImage(iconBitmap);
            Color transparentColor = Color.Transparent;
            Color progressColorA = Color.FromArgb(185, Color.Red);
            Color progressColorB = Color.FromArgb(185, Color.Maroon);
            bool odd = true;
            int wedgeRange = 0;


            //New Punny Donut Graphics
            Rectangle outerRect = new Rectangle(0, 0, iconBitmap.Width, iconBitmap.Height);
            // The hole is inset 7/30 of the size on each side. A 32×32 icon gives 32*7/30 = 7 and
            // a hole size of 32 - 14 = 18, so the ring is 7 px wide. Integer division truncates
            // each term.
            Rectangle innerRect = new Rectangle(iconBitmap.Width * 7 / 30, iconBitmap.Height * 7 / 30,
                                      iconBitmap.Width - (iconBitmap.Width * 14 / 30), iconBitmap.Height - (iconBitmap.Height * 14 / 30));
            GraphicsPath[] gpWedges = new GraphicsPath[12];
            List<GraphicsPath> progressPortion = new List<GraphicsPath>();
            for (Int32 idy = 0; idy < 12; idy++)
            {
                gpWedges[idy] = new GraphicsPath();
                // Twelve 25° wedges start every 30°, leaving 5° gaps. The offset of -90 puts wedge
                // 0 at the top, and the wedges run clockwise.
                gpWedges[idy].AddPie(outerRect, idy * 30 - 90, 25);
            }
            GraphicsPath innerGPath = new GraphicsPath();
            innerGPath.AddPie(innerRect, 0, 360);
            Region innerAreRegion = new Region(innerGPath);

            //Calculate Progress
            progressAV = decimal.Multiply(decimal.Divide(progress, 100), 12);
            // The percentage is mapped to a whole wedge count, truncated. For example, 49% gives
            // 5.88, so 5 wedges, and 50% gives exactly 6. At 100% the count is 12, so no wedge
            // equals it and all twelve take the "downloaded" branch.
            wedgeRange = (int)progressAV;

            //Render donut image
            iconBitmapGraphician.SmoothingMode = SmoothingMode.AntiAlias;
            // Clipping out the centre keeps every fill on the ring, so the middle of the original
            // icon stays visible.
            iconBitmapGraphician.ExcludeClip(innerAreRegion);
            for (Int32 idy = 0; idy < 12; idy++)
            {
                if (idy == wedgeRange)
                {
                    //At end of progress, draw progress color, alternating color A and B.
                    if (odd) { iconBitmapGraphician.FillPath(new SolidBrush(progressColorA), gpWedges[idy]); }
                    else { iconBitmapGraphician.FillPath(new SolidBrush(progressColorB), gpWedges[idy]); }
                }
                else if (idy < wedgeRange)
                {
                    //Fill the downloaded portion, alternating shape between color B and transparent.
                    if (odd) { iconBitmapGraphician.FillPath(new SolidBrush(progressColorB), gpWedges[idy]); }
                    else { iconBitmapGraphician.FillPath(new SolidBrush(transparentColor), gpWedges[idy]); }
                }
                else
                {
                    //Remove the portion not downloaded from the drawn bitmap, alternating shape between transparent and color B.
                    if (odd) { iconBitmapGraphician.FillPath(new SolidBrush(transparentColor), gpWedges[idy]); }
                    else { iconBitmapGraphician.FillPath(new SolidBrush(progressColorB), gpWedges[idy]); }
                }
            }
            // Only pixels of exactly RGB 0,0,0 become fully transparent in the tray image.
            iconBitmap.MakeTransparent(Color.FromArgb(0, 0, 0));


            //Apply Progress Icon
            IntPtr sleeve = iconBitmap.GetHicon();
            // The handle from GetHicon is not owned by the Bitmap or by Icon.FromHandle, so it is
            // destroyed explicitly below. The tray gets a copy that owns its own handle, since it
            // reads the icon again whenever it is refreshed.
            this.notifyIcon.Icon = (Icon)Icon.FromHandle(sleeve).Clone();


            //Release the graphics resources.
            iconBitmapGraphician.Dispose();
            iconBitmap.Dispose();
            DestroyIcon(sleeve);
        }
        /// <summary>
        /// Inspects if there any updates.
        /// </summary>
        private void PoolForUpdate()
        {
            //Return if already pooling  or in action
            if (this.pooling || this.actionRequired)
            {
                return;
            }

            //Lock any access to the function while we are in it.
            lock (this.objLock)
            {
                try
                {
                    #region Checks For Exceptions

                    //No UpdateUrl Name Catch
                    if (this.updateUrl == null)
                    {
                        throw new NullReferenceException("Missing UpdateUrl.");
                    }

                    //No UpgradeCode Catch
                    if (this.upgradeCode == Guid.Empty)
                    {
                        throw new NullReferenceException("Missing UpgradeCode.");
                    }

                    //No Updater Catch
                    if (this.msiUpdater == null)
                    {
                        throw new NullReferenceException("MsiUpdater not initialized.");
                    }

                    #endregion

                    //Flag for pooling
                    this.pooling = true;

                    //Get any update information
                    this.msiUpdater.Refresh();


                    this.Invoke(new MethodInvoker(() =>
                    {
                        //Check for updates.
                        this.actionRequired = this.msiUpdater.UpdateRequired || this.msiUpdater.UpdateAvailable;

                        //Download the update if needed and notify the user.
                        if (this.actionRequired)
                        {
                            // The tray icon is shown only while an action is pending and is hidden
                            // again below when none is.
                            this.notifyIcon.Visible = true;

                            //Remove any old handlers from the notify icon
                            RemoveNotifyHandlers();

                            //Update message and attach relavent handlers
                            if (this.msiUpdater.DownloadRequired)
                            {
                                this.notifyIcon.MouseMove += new MouseEventHandler(notifyIcon_MouseMove);
                                this.notifyIcon.DoubleClick += new EventHandler(notifyIconClicked_Download);
                                this.notifyIcon.BalloonTipClicked += new EventHandler(notifyIconClicked_Download);
                                this.ShowBalloonTip("Version " + this.msiUpdater.RemoteVersion?.ToString() + " is available.\r\nClick here to download the update.", ToolTipIcon.None);
                            }
                            else if (this.msiUpdater.UpdateAvailable)
                            {
                                this.notifyIcon.MouseMove += new MouseEventHandler(notifyIcon_MouseMove);
                                this.notifyIcon.DoubleClick += new EventHandler(notifyIconClicked_Update);
                                this.notifyIcon.BalloonTipClicked += new EventHandler(notifyIconClicked_Update);
                                this.ShowBalloonTip("Version " + this.msiUpdater.LocalVersion?.ToString() + " is available.\r\nClick here to install the update.", ToolTipIcon.None);
                            }
                        }
                        else
                        {
                            //Remove any old handlers from the notify icon
                            RemoveNotifyHandlers();

                            //Remove system tray indicator.
                            this.notifyIcon.Visible = false;
                        }
                    }));
                }
                catch (Exception Ex)
                {
                    try
                    {
                        // Any failure, including a missing UpdateUrl, UpgradeCode or updater,
                        // stops polling. Setting Enabled to false also stops the timer and clears
                        // the handlers, and clicking the icon afterwards re-enables polling
                        // through notifyIconClicked_Retry.
                        this.Invoke(new MethodInvoker(() =>
                        {
                            //Disable the updater
                            this.Enabled = false;

                            //Remove any old handlers from the notify icon
                            RemoveNotifyHandlers();

                            //Set up the error handlers
                            this.notifyIcon.MouseMove += new System.Windows.Forms.MouseEventHandler(this.notifyIcon_MouseMove);
                            this.notifyIcon.DoubleClick += new System.EventHandler(this.notifyIconClicked_Retry);
                            this.notifyIcon.BalloonTipClicked += new System.EventHandler(this.notifyIconClicked_Retry);
                            this.ShowBalloonTip(Ex.Message, ToolTipIcon.Error);
                        }));
                    }
                    catch
                    { }
                }
                finally
                {
                    // The flag is cleared on success and on failure, so a failed check does not
                    // block later ones.
                    this.pooling = false;
                }
            }
        }

        #endregion

        #region PUBLIC METHODS

        /// <summary>
        /// Checks for update.
        /// </summary>
        public void CheckForUpdate()
        {
            this.PoolForUpdate();
        }
        /// <summary>
        /// Checks for update in a background worker.
        /// </summary>
        public void CheckForUpdateAsync()
        {
            // Each call creates its own worker, which disposes itself on completion. This keeps
            // the network Refresh off the UI thread.
            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += new DoWorkEventHandler(bw_DoWork);
            bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bw_RunWorkerCompleted);
            bw.RunWorkerAsync();
        }
        /// <summary>
        /// Asynchronously executes the delegate on the parent form's thread.
        /// </summary>
        public IAsyncResult BeginInvoke(Delegate method)
        {
            return this.BeginInvoke(method, null);
        }
        /// <summary>
        /// Asynchronously executes the delegate on the parent form's thread.
        /// </summary>
        public IAsyncResult BeginInvoke(Delegate method, object[] args)
        {
            if (this.parent == null) { throw new NullReferenceException("Null Parent Form reference."); }
            return this.parent.BeginInvoke(method, args);
        }
        /// <summary>
        /// Waits for the asynchronous operation to complete and returns its result.
        /// </summary>
        public object EndInvoke(IAsyncResult result)
        {
            if (this.parent == null) { throw new NullReferenceException("Null Parent Form reference."); }
            return this.parent.EndInvoke(result);
        }
        /// <summary>
        /// Executes the delegate on the parent form's thread.
        /// </summary>
        public object Invoke(Delegate method)
        {
            return this.Invoke(method, null);
        }
        /// <summary>
        /// Executes the delegate on the parent form's thread.
        /// </summary>
        public object Invoke(Delegate method, object[] args)
        {
            if (this.parent == null) { throw new NullReferenceException("Null Parent Form reference."); }
            return this.parent.Invoke(method, args);
        }

        #endregion

        #region EVENTHANDLERS

        private void tmrUpdatePooler_Tick(object sender, System.EventArgs e)
        {
            this.CheckForUpdateAsync();
        }
        /// <summary>
        /// Re-test for update when the system tray icon is clicked.
        /// </summary>
        private void notifyIconClicked_Retry(object sender, System.EventArgs e)
        {
            //Remove any old handlers from the notify icon
            RemoveNotifyHandlers();

            // Handlers are already removed at this point, so a click during a download leaves the
            // icon without click handlers until the download completes.
            if (bgwDownloadUpdate.IsBusy) { return; }

            try
            {
                // Re-enabling starts a new asynchronous check and restarts the timer.
                this.Enabled = true;
            }
            catch (Exception Ex)
            {
                this.notifyIcon.MouseMove += new System.Windows.Forms.MouseEventHandler(this.notifyIcon_MouseMove);
                this.notifyIcon.DoubleClick += new System.EventHandler(this.notifyIconClicked_Retry);
                this.notifyIcon.BalloonTipClicked += new System.EventHandler(this.notifyIconClicked_Retry);

                this.ShowBalloonTip(Ex.Message, ToolTipIcon.Error);
            }
        }
        /// <summary>
        /// Download the update when the system tray icon is clicked.
        /// </summary>
        private void notifyIconClicked_Download(object sender, System.EventArgs e)
        {
            //Remove any old handlers from the notify icon
            RemoveNotifyHandlers();

            if (bgwDownloadUpdate.IsBusy) { return; }

            try
            {
                //Download the update
                if (this.msiUpdater.DownloadRequired)
                {
                    // The download runs on bgwDownloadUpdate. If msiUpdater is null, the exception
                    // is caught below and shown, and the download handlers are restored for
                    // another try.
                    this.bgwDownloadUpdate.RunWorkerAsync();
                }
            }
            catch (Exception Ex)
            {
                //Reset the handlers for the notify icon to allow retry
                this.notifyIcon.MouseMove += new System.Windows.Forms.MouseEventHandler(this.notifyIcon_MouseMove);
                this.notifyIcon.DoubleClick += new System.EventHandler(this.notifyIconClicked_Download);
                this.notifyIcon.BalloonTipClicked += new System.EventHandler(this.notifyIconClicked_Download);

                this.ShowBalloonTip(Ex.Message, ToolTipIcon.Error);
            }
        }
        /// <summary>
        /// Install the update when the system tray icon is clicked.
        /// </summary>
        private void notifyIconClicked_Update(object sender, System.EventArgs e)
        {
            //Remove any old handlers from the notify icon
            RemoveNotifyHandlers();

            try
            {
                //Is it ready to update?
                if (this.msiUpdater.UpdateAvailable)
                {
                    // The icon is hidden while the confirmation dialog is open and restored if the
                    // user declines.
                    this.notifyIcon.Visible = false;

                    //Prompt for restart and try to install by exiting the app
                    if (DialogResult.Yes == MessageBox.Show("The current application will exit, are you sure?", this.title, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation))
                    {
                        // The installer is started before the application exits. If PerformUpdate
                        // throws, the catch below restores the install handlers and the exit never
                        // happens.
                        this.msiUpdater.PerformUpdate();
                        // ExitThread ends the message loop of the current thread, and Exit closes
                        // the remaining forms.
                        Application.ExitThread();
                        Application.Exit();
                    }
                    else
                    {
                        //Reset the handlers for the notify icon to allow retry
                        this.notifyIcon.MouseMove += new System.Windows.Forms.MouseEventHandler(this.notifyIcon_MouseMove);
                        this.notifyIcon.DoubleClick += new System.EventHandler(this.notifyIconClicked_Update);
                        this.notifyIcon.BalloonTipClicked += new System.EventHandler(this.notifyIconClicked_Update);
                        this.notifyIcon.Visible = true;
                    }
                }
            }
            catch (Exception Ex)
            {
                //Reset the handlers for the notify icon to allow retry
                this.notifyIcon.MouseMove += new System.Windows.Forms.MouseEventHandler(this.notifyIcon_MouseMove);
                this.notifyIcon.DoubleClick += new System.EventHandler(this.notifyIconClicked_Update);
                this.notifyIcon.BalloonTipClicked += new System.EventHandler(this.notifyIconClicked_Update);

                this.ShowBalloonTip(Ex.Message, ToolTipIcon.Error);
            }
        }
        /// <summary>
        /// Display the tool tip when the mouse moves over the system tray icon.
        /// </summary>
        private void notifyIcon_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // No balloon is shown during a download. The tooltip text shows the progress instead.
            if (bgwDownloadUpdate.IsBusy) { return; }
            this.ShowBalloonTip();
        }
        /// <summary>
        /// Retrieves update status and informs user when an action is required.
        /// </summary>
        private void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            this.PoolForUpdate();
        }
        /// <summary>
        /// Handles the completion of the update status background worker.
        /// </summary>
        private void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            ((BackgroundWorker)sender).Dispose();
        }
        /// <summary>
        /// Reports progress of msi download to the download background worker.
        /// </summary>
        private void msiUpdater_ProgressChanged(object sender, TalvaRel.AutoUpdate.Updater.ProgressChangedEventArgs e)
        {
            try
            {
                if (e.Action == Updater.Actions.Downloading)
                {
                    // Only download progress is forwarded. The action value becomes UserState, and
                    // its text is shown in the tooltip. ReportProgress raises ProgressChanged on
                    // the context that started the worker, so the icon is drawn on the UI thread.
                    this.bgwDownloadUpdate.ReportProgress(e.Progress, e.Action);
                }
            }
            catch
            { }
        }


        /// <summary>
        /// Downloads the msi in a background worker.
        /// </summary>
        private void bgwDownloadUpdate_DoWork(object sender, DoWorkEventArgs e)
        {
            this.msiUpdater.DownloadUpdate();
        }
        /// <summary>
        /// Updates the system tray icon and tooltip while Downloading an update in a background worker.
        /// </summary>
        private void bgwDownloadUpdate_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            try
            {
                //Display the progress donut icon
                this.DrawProgressIcon(e.ProgressPercentage);

                //Update the tooltip for system tray icon
                this.notifyIcon.Text = e.UserState.ToString() + " (" + e.ProgressPercentage.ToString() + "%)";
            }
            catch
            { }
        }
        /// <summary>
        /// Enables the user to continue the update after the download has completed, in a background worker.
        /// </summary>
        private void bgwDownloadUpdate_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                //Remove any old handlers from the notify icon
                RemoveNotifyHandlers();

                //Display the original icon
                this.notifyIcon.Icon = this.icon;

                if (e.Error == null)
                {
                    //Refresh the updater to update the status
                    this.msiUpdater.Refresh();

                    //Reset the event handler for the system tray icon
                    this.notifyIcon.MouseMove += new System.Windows.Forms.MouseEventHandler(this.notifyIcon_MouseMove);
                    // After a successful download, clicking the icon installs the update instead
                    // of downloading again.
                    this.notifyIcon.DoubleClick += new System.EventHandler(this.notifyIconClicked_Update);
                    this.notifyIcon.BalloonTipClicked += new System.EventHandler(this.notifyIconClicked_Update);

                    //Prompt for restart and install the download on confirmation to exit.
                    this.ShowBalloonTip("Click here to install v." + this.msiUpdater.LocalVersion?.ToString() + " now.", ToolTipIcon.None);
                }
                else { throw e.Error; }
            }
            catch (Exception Ex)
            {
                //Reset the event handler for the system tray icon
                this.notifyIcon.MouseMove += new System.Windows.Forms.MouseEventHandler(this.notifyIcon_MouseMove);
                this.notifyIcon.DoubleClick += new System.EventHandler(this.notifyIconClicked_Download);
                this.notifyIcon.BalloonTipClicked += new System.EventHandler(this.notifyIconClicked_Download);

                this.ShowBalloonTip(Ex.Message, ToolTipIcon.Error);
            }
        }

        #endregion
        #region DISPOSE METHOD

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                //Remove the system tray icon
                if (this.notifyIcon != null)
                {
                    // Hiding the icon before disposal removes it from the notification area right
                    // away.
                    if (this.notifyIcon.Visible)
                    {
                        this.notifyIcon.Visible = false;
                    }
                }

                //Decativate the updater
                this.Enabled = false;

                //Save the title, upgrade code and update url to the config file
                try
                {
                    // Settings are saved only when an update source is fully known. The saved
                    // title may include the " v." version suffix added by InitializeTitle. Save
                    // errors are ignored.
                    if (this.upgradeCode != Guid.Empty && this.updateUrl != null && this.configSection != null)
                    {
                        this.configSection.Title = this.title;
                        this.configSection.UpgradeCode = this.upgradeCode.ToString().ToUpper();
                        this.configSection.UpdateUrl = this.updateUrl.OriginalString;
                        this.configSection.Save();
                    }
                }
                catch
                { }

                //Dispose of components
                if (this.components != null) this.components.Dispose();
            }
            // The base class removes this component from its container.
            base.Dispose(disposing);
        }

        #endregion

    }
}
