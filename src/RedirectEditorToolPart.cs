/*
 * Edits the SandboxRedirectWebPart's three personalizable settings: group names, redirect URL and
 * active status. SyncChanges copies the part's values into two text boxes and a True/False
 * drop-down, and ApplyChanges writes the edited values back onto the same part.
 * CreateChildControls builds the controls, and the private properties force that build before
 * either method reads them. RenderContents lays the controls out under bold captions.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Microsoft.SharePoint;
using System.Web;

using System.Security.Permissions;

namespace NORVARO.SharePoint.WebParts.SandboxRedirect.SandboxRedirectWebPart
{
    [AspNetHostingPermission(SecurityAction.Demand, Level = AspNetHostingPermissionLevel.Minimal)]
    public class RedirectEditorToolPart : EditorPart
    {
        private CheckBox activeCheckBox;
        private TextBox redirectUrl;
        private TextBox redirectPeoplePicker;
        private DropDownList _statusList;

        /// <summary>
        /// Each accessor calls EnsureChildControls, so SyncChanges and ApplyChanges never reach a
        /// control that has not been built yet.
        /// </summary>
        private CheckBox ActiveCheckBox
        {
            get
            {
                this.EnsureChildControls();
                return this.activeCheckBox;
            }
        }

        private TextBox RedirectUrl
        {
            get
            {
                this.EnsureChildControls();
                return this.redirectUrl;
            }
        }

        private TextBox RedirectPeoplePicker
        {
            get
            {
                this.EnsureChildControls();
                return this.redirectPeoplePicker;
            }
        }
        private DropDownList StatusList
        {
            get
            {
                this.EnsureChildControls();
                return this._statusList;
            }
        }
        public RedirectEditorToolPart()
            : base()
        {

            this.Title = "Redirection Settings";
        }

        /// <summary>
        /// The cast assumes the edited part is a SandboxRedirectWebPart. SharePointGroups stores
        /// the text as typed, and the web part later splits it on commas to test membership.
        /// </summary>
        public override bool ApplyChanges()
        {

            SandboxRedirectWebPart part = (SandboxRedirectWebPart)this.WebPartToEdit;
            part.RedirectUrl = this.RedirectUrl.Text;
            part.SharePointGroups = this.RedirectPeoplePicker.Text;
            // The only values are the two items added in CreateChildControls, so bool.Parse
            // receives "True" or "False".
            part.IsActive = bool.Parse(StatusList.SelectedValue);
            return true;
        }

        public override void SyncChanges()
        {

            SandboxRedirectWebPart part = (SandboxRedirectWebPart)this.WebPartToEdit;

            this.RedirectUrl.Text = part.RedirectUrl;
            this.RedirectPeoplePicker.Text = part.SharePointGroups;

            // Index 0 is the "True" item and index 1 is "False", matching the order the items are
            // added.
            if (part.IsActive)
            {
                this.StatusList.SelectedIndex = 0;
            }
            else
            {
                this.StatusList.SelectedIndex = 1;
            }
        }

        protected override void CreateChildControls()
        {
            this.Controls.Clear();

            this.redirectUrl = new TextBox();

            this.redirectPeoplePicker = new TextBox();

            this._statusList = new DropDownList();

            // SyncChanges selects by index, so swapping these two items would invert the status
            // shown.
            _statusList.Items.Add(new ListItem("True", "True"));
            _statusList.Items.Add(new ListItem("False", "False"));

            this.Controls.Add(redirectPeoplePicker);
            this.Controls.Add(redirectUrl);
            this.Controls.Add(this._statusList);

        }

        /// <summary>
        /// The order of output here sets the layout (group, URL, status), not the order the
        /// controls were added.
        /// </summary>
        protected override void RenderContents(HtmlTextWriter writer)
        {

            writer.Write("<b>SharePoint Group</b>");
            writer.WriteBreak();
            this.redirectPeoplePicker.RenderControl(writer);
            writer.WriteBreak();
            writer.Write("<b>Redirect URL</b>");
            writer.WriteBreak();
            this.redirectUrl.RenderControl(writer);
            writer.WriteBreak();
            writer.Write("<b>Status</b>");
            writer.WriteBreak();
            _statusList.RenderControl(writer);
            writer.WriteBreak();
        }

    }
}
