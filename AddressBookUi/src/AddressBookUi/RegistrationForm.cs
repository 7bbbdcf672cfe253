/*
 * Hosts an embedded web browser that shows a registration page and reads the result from hidden
 * input fields in the loaded page. StartRegistration builds the page address and navigates. The
 * navigation events decide whether the loading panel or the browser is in front.
 * OnDocumentComplete parses the page body into the registered, user name, VoIP-to-phone and
 * password fields that the getters return. Once success is recorded, the next navigation closes
 * the form, and closing stops and disposes the browser.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using AxSHDocVw;
using B;
using mshtml;

namespace AddressBookUi;

[Author("Alex Sample")]
public class RegistrationForm : Form
{
    private AxWebBrowser webBrowser;
    private InfoPanel infoPanel;

    /// <summary>
    /// The credential fields start empty and false, so the getters return these defaults if the
    /// page never reports values; fonts are rescaled only when the scale factor differs from 0.96f.
    /// </summary>
    public RegistrationForm()
    {
        components = null;
        registered = false;
        voipToPhone = false;
        userName = "";
        password = "";
        InitializeComponent();
        if (DpiHelper.GetScaleFactor() != 0.96f)
        {
            ScaleFonts(this);
        }

        Text = Localizer.Translate("frmRegistration");
        infoPanel.Text = Localizer.Translate("loadingwebpage");
    }

    private Container components;
    private bool registered;
    private bool voipToPhone;
    private string userName;
    private string password;

    /// <summary>
    /// Walks the control tree recursively and divides the font size of each control whose name
    /// starts with "mPnl" by the scale factor; for example, the info panel "mPnlInfo" at 15.75 with
    /// a factor of 1.5 becomes 10.5.
    /// </summary>
    private void ScaleFonts(Control control)
    {
        if (control.Name.StartsWith("mPnl"))
        {
            control.Font = new Font(control.Font.Name, control.Font.Size / DpiHelper.GetScaleFactor());
        }

        foreach (Control control2 in control.Controls)
        {
            ScaleFonts(control2);
        }
    }

    protected override void Dispose(bool disposing)
    {
        // Any exception raised while disposing is caught and discarded.
        try
        {
            if (disposing)
            {
                components?.Dispose();
            }

            base.Dispose(disposing);
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Wires the browser's navigation and handle events and the form's Closing event, which
    /// together drive the loading indicator and shutdown.
    /// </summary>
    private void InitializeComponent()
    {
        var resourceManager = new ResourceManager(typeof(RegistrationForm));
        webBrowser = new AxWebBrowser();
        infoPanel = new InfoPanel();
        ((ISupportInitialize)webBrowser).BeginInit();
        SuspendLayout();
        webBrowser.Enabled = true;
        webBrowser.Location = new Point(-2, -2);
        // RegistrationForm.resources did not ship: the control starts without a saved state (mWebBrowser.OcxState)
        webBrowser.OcxState = null;
        webBrowser.Size = new Size(681, 550);
        webBrowser.TabIndex = 1;
        webBrowser.HandleDestroyed += OnBrowserHandleDestroyed;
        webBrowser.NavigateError += OnNavigateError;
        webBrowser.NavigateComplete2 += OnNavigateComplete;
        webBrowser.DocumentComplete += OnDocumentComplete;
        webBrowser.BeforeNavigate2 += OnBeforeNavigate;
        infoPanel.BackColor = Color.White;
        infoPanel.Font = new Font("Verdana", 15.75f, FontStyle.Bold, GraphicsUnit.Point, 0);
        infoPanel.ForeColor = Color.Red;
        infoPanel.Location = new Point(520, 0);
        infoPanel.Name = "mPnlInfo";
        infoPanel.Size = new Size(128, 28);
        infoPanel.TabIndex = 0;
        infoPanel.Text = "Loading...*";
        AutoScale = false;
        AutoScaleBaseSize = new Size(5, 13);
        ClientSize = new Size(649, 478);
        Controls.Add(infoPanel);
        Controls.Add(webBrowser);
        Font = new Font("Microsoft Sans Serif", 8.26f);
        FormBorderStyle = FormBorderStyle.FixedSingle;
        Icon = null; // $this.Icon did not ship either: the default window icon
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "frmRegistration";
        StartPosition = FormStartPosition.CenterScreen;
        Text = "frmRegistration";
        TopMost = true;
        Closing += OnFormClosing;
        ((ISupportInitialize)webBrowser).EndInit();
        ResumeLayout(false);
    }

    public bool IsRegistered() => registered;

    public bool IsVoipToPhone() => voipToPhone;

    public string GetUserName() => userName;

    public string GetPassword() => password;

    /// <summary>
    /// When the browser's window handle is destroyed, the form closes with it.
    /// </summary>
    private void OnBrowserHandleDestroyed(object sender, EventArgs e)
    {
        Close();
    }

    private void OnBeforeNavigate(object sender,
        DWebBrowserEvents2_BeforeNavigate2Event e)
    {
        // After a page has reported success, any further navigation closes the form instead of
        // showing the loading panel.
        if (IsRegistered())
        {
            Close();
            return;
        }

        // Puts the loading panel over the browser until navigation completes or fails.
        webBrowser.SendToBack();
        infoPanel.Visible = true;
        infoPanel.Refresh();
    }

    private void OnNavigateComplete(object sender,
        DWebBrowserEvents2_NavigateComplete2Event e)
    {
        webBrowser.BringToFront();
        infoPanel.Visible = false;
        infoPanel.Refresh();
    }

    /// <summary>
    /// A failed navigation also brings the browser forward, so its error page replaces the loading
    /// panel.
    /// </summary>
    private void OnNavigateError(object sender, DWebBrowserEvents2_NavigateErrorEvent e)
    {
        webBrowser.BringToFront();
        infoPanel.Visible = false;
        infoPanel.Refresh();
    }

    private void OnDocumentComplete(object sender, DWebBrowserEvents2_DocumentCompleteEvent e)
    {
        webBrowser.BringToFront();
        infoPanel.Visible = false;
        infoPanel.Refresh();
        var htmldocumentClass = (HTMLDocumentClass)webBrowser.Document;
        var text = htmldocumentClass.body.innerHTML;
        // Each marker is searched in the lowercased body, and its value runs from the end of the
        // marker to the next '>'; the offsets 36, 33, 39 and 37 are the marker lengths, so "<input
        // type=hidden name=sft_success_Y>" yields "Y".
        var num = text.ToLower().IndexOf("<input type=hidden name=sft_success_");
        var num2 = 0;
        if (num > 0)
        {
            num2 = text.ToLower().IndexOf(">", num);
            if (num2 <= 0)
            {
                return;
            }

            var text2 = text.Substring(num + 36, num2 - num - 36);
            // Only an exact "Y" counts as success.
            registered = text2 != null && text2 != "" && text2 == "Y";
            // Each later marker is searched from the start of the body; if a marker or its closing
            // '>' is missing, parsing stops and the remaining fields keep their previous values.
            num = text.ToLower().IndexOf("<input type=hidden name=sft_user_");
            if (num <= 0)
            {
                return;
            }

            num2 = text.ToLower().IndexOf(">", num);
            if (num2 <= 0)
            {
                return;
            }

            userName = text.Substring(num + 33, num2 - num - 33);
            num = text.ToLower()
                .IndexOf("<input type=hidden name=sft_voip2phone_");
            if (num <= 0)
            {
                return;
            }

            num2 = text.ToLower().IndexOf(">", num);
            if (num2 <= 0)
            {
                return;
            }

            var text3 = text.Substring(num + 39, num2 - num - 39);
            voipToPhone = text3 != null && text3 != "" && text3 == "Y";
            num = text.ToLower()
                .IndexOf("<input type=hidden name=sft_password_");
            if (num <= 0)
            {
                return;
            }

            num2 = text.ToLower().IndexOf(">", num);
            if (num2 <= 0)
            {
                return;
            }

            password = text.Substring(num + 37, num2 - num - 37);
        }
    }

    /// <summary>
    /// aspect_factor is "1" unless the scale factor differs from 0.96f, in which case it is the
    /// factor's text; exceptions are logged rather than thrown.
    /// </summary>
    public void StartRegistration()
    {
        try
        {
            webBrowser.Refresh();
            webBrowser.Visible = true;
            webBrowser.BringToFront();
            object obj = null;
            object obj2 = null;
            var text = "1";
            if (DpiHelper.GetScaleFactor() != 0.96f)
            {
                text = DpiHelper.GetScaleFactor().ToString();
            }

            if (DpiHelper.UseHttps())
            {
                // The four ref arguments pass null for flags, target frame, post data and headers.
                webBrowser.Navigate(@"https://" + DpiHelper.GetRegistrationHost() + "?userAgent=softPhone&aspect_factor=" + text, ref
                    obj, ref obj, ref obj2, ref
                    obj);
            }
            else
            {
                webBrowser.Navigate(@"http://" + DpiHelper.GetRegistrationHost() + "?userAgent=softPhone&aspect_factor=" + text, ref
                    obj, ref obj, ref obj2, ref
                    obj);
            }
        }
        catch (Exception ex)
        {
            ErrorLogger.Log(ModuleName + ":GoRegistration",
                "Registration: " + ex.Message + "\r\n" +
                ex.StackTrace, true);
        }
    }

    /// <summary>
    /// Stops any page still loading and disposes the browser, then nulls the field so a repeated
    /// Closing event skips this step.
    /// </summary>
    private void OnFormClosing(object sender,
        CancelEventArgs e)
    {
        if (webBrowser != null)
        {
            webBrowser.Stop();
            webBrowser.Dispose();
            webBrowser = null;
        }
    }

    private static string ModuleName = "Softphone";
}
