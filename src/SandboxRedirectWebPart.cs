using System;
using System.Web.UI;
using System.Web.UI.WebControls.WebParts;
using System.ComponentModel;
using Microsoft.SharePoint;
using System.Web;
using System.Security.Permissions;
using System.Web.UI.WebControls;

namespace NORVARO.SharePoint.WebParts.SandboxRedirect.SandboxRedirectWebPart
{
    [AspNetHostingPermission(SecurityAction.Demand, Level = AspNetHostingPermissionLevel.Minimal)]
    [AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]

    public class SandboxRedirectWebPart : WebPart
    {
        private System.Web.UI.WebControls.Label DisplayContent;
        private System.Web.UI.WebControls.HiddenField hiddenActive;
        private bool _IsActive;
        private string _SharePointGroups;
        private string _RedirectUrl;

        protected HiddenField hdnRedirectUrl;

        protected HiddenField hdnIsActiveCheckBox;
        protected override void OnInit(EventArgs e)
        {
          
            base.OnInit(e);
            InitializeControl();
        }

        protected void Page_Load(object sender, EventArgs e)
        {

        }
        protected override void OnPreRender(EventArgs e)
        {
            bool IsMember = false;

            // The membership test runs on every request, even when the part is switched off,
            // because it is evaluated before the other conditions.
            IsMember = IsUserIn(SharePointGroups);

            // All three must hold: a non-empty address, membership in at least one listed group
            // and the switch on. Any failure clears the field, so the rendered value never keeps
            // the value set when the control was built.
            if (!string.IsNullOrEmpty(RedirectUrl) && IsMember == true && IsActive == true)
            {
                // The value is written here rather than in Page_Load so that edits saved from the
                // settings panel earlier in the same request are already applied.
                hdnRedirectUrl.Value = RedirectUrl;
            }
            else
            {
                hdnRedirectUrl.Value = "";
            }

            base.OnPreRender(e);
        }

        /// <summary>
        /// Supplies the custom settings panel; its ID is derived from this part's ID, so it stays
        /// unique when several of these parts sit on one page.
        /// </summary>
        public override EditorPartCollection CreateEditorParts()
        {

            System.Collections.ArrayList editors = new System.Collections.ArrayList();
            RedirectEditorToolPart editor = new RedirectEditorToolPart();
            editor.ID = this.ID + "_editorPart1";
            editors.Add(editor);
            return new EditorPartCollection(editors);
        }

        /// <summary>
        /// Returns the part itself so the editor part can cast WebPartToEdit back to this type.
        /// </summary>
        public override object WebBrowsableObject
        {
            get
            {
                return this;
            }
        }

        #region Exposed properties


        [WebBrowsable,
         Personalizable]
        public bool IsActive
        {
            get
            {
                return _IsActive;
            }

            set
            {
                _IsActive = value;
            }
        }
        

        [WebBrowsable, Personalizable]
        public string SharePointGroups
        {
            get
            {
                return _SharePointGroups;
            }

            set
            {
                _SharePointGroups = value;
            }
        }
        [WebBrowsable, Personalizable]
        public string RedirectUrl
        {
            get
            {
                return _RedirectUrl;
            }

            set
            {
                _RedirectUrl = value;
            }
        }

        #endregion

        /// <summary>
        /// The list is split on commas only, with no trimming, so "Owners, Members" looks up "
        /// Members" with its leading space. Empty entries come from doubled or trailing commas, and
        /// group names are not deduplicated. The first group that contains the user ends the
        /// search.
        /// </summary>
        private bool IsUserIn(string commaSeperatedList)
        {
            bool isMember = false;
            if ((!IsAnnonymous()) && (!string.IsNullOrEmpty(commaSeperatedList)))
            {
                string[] userGroups = commaSeperatedList.Split(',');

                foreach (String s in userGroups)
                {
                    // The name indexer on SiteGroups throws for a name that does not exist rather
                    // than return null; such a name is skipped, as a group without the user would be.
                    SPGroup g = null;
                    try
                    {
                        g = SPContext.Current.Web.SiteGroups[s];
                    }
                    catch (SPException)
                    {
                    }
                    if (g != null)
                    {
                        isMember = g.ContainsCurrentUser;
                        if (isMember == true)
                        {
                            break;
                        }
                    }

                }
            }
            return isMember;
        }

        /// <summary>
        /// A user with no login name is treated the same as no user at all.
        /// </summary>
        public bool IsAnnonymous()
        {
            SPUser user = SPContext.Current.Web.CurrentUser;

            return user == null || string.IsNullOrEmpty(user.LoginName);
        }


        /// <summary>
        /// Lets this part be passed wherever a TemplateControl is expected. A null part gives null.
        /// </summary>
        public static implicit operator TemplateControl(SandboxRedirectWebPart target)
        {
            return ((target == null) ? null : target.TemplateControl);
        }

        #region Designer generated code

        /// <summary>
        /// hdnRedirectUrl Control Builder.
        /// </summary>
        /// <remarks>
        /// This method is responsible for constructing the
        /// hdnRedirectUrl.
        /// </remarks>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private System.Web.UI.WebControls.HiddenField __BuildControlhdnRedirectUrl()
        {
            System.Web.UI.WebControls.HiddenField @__ctrl;
            @__ctrl = new System.Web.UI.WebControls.HiddenField();
            this.hdnRedirectUrl = @__ctrl;
            // 
            // hdnRedirectUrl
            // 
            @__ctrl.ID = "hdnRedirectUrl";
            @__ctrl.Value = "http://google.ca";
            return @__ctrl;
        }

        /// <summary>
        /// hdnIsActiveCheckBox Control Builder.
        /// </summary>
        /// <remarks>
        /// This method is responsible for constructing the
        /// hdnIsActiveCheckBox.
        /// </remarks>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private System.Web.UI.WebControls.HiddenField __BuildControlhdnIsActiveCheckBox()
        {
            System.Web.UI.WebControls.HiddenField @__ctrl;
            @__ctrl = new System.Web.UI.WebControls.HiddenField();
            this.hdnIsActiveCheckBox = @__ctrl;
            // 
            // hdnIsActiveCheckBox
            // 
            @__ctrl.ID = "hdnIsActiveCheckBox";
            @__ctrl.Value = "false";
            return @__ctrl;
        }

        /// <summary>
        /// __BuildControlTree Control Builder.
        /// </summary>
        /// <remarks>
        /// This method is responsible for building up the Control Tree.
        /// </remarks>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private void __BuildControlTree(SandboxRedirectWebPart __ctrl)
        {
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            // The two script tags load before the hidden fields inside divRedirect, so the page
            // script can find those fields by their IDs.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\r\n<script src=\"/SandboxRedirectWebPartScripts/ScriptModule/jquery-1.6.2.min.js\" " +
                        "type=\"text/javascript\" language=\"javascript\"></script>\t\r\n<script src=\"/SandboxRedirectW" +
                        "ebPartScripts/ScriptModule/jquery.SandboxRedirectWebPart.js\" type=\"text/javascript" +
                        "\" language=\"javascript\"></script>\t\r\n   \r\n <div id=\"divRedirect\">\r\n"));
            System.Web.UI.WebControls.HiddenField hdnRedirectUrl1 = this.__BuildControlhdnRedirectUrl();
            @__parser.AddParsedSubObject(hdnRedirectUrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n"));
            System.Web.UI.WebControls.HiddenField hdnIsActiveCheckBox1 = this.__BuildControlhdnIsActiveCheckBox();
            @__parser.AddParsedSubObject(hdnIsActiveCheckBox1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n</div>"));
        }

        #endregion

        /// <summary>
        /// InitializeControl method.
        /// </summary>
        /// <remarks>
        /// This method initializes the Root Control.  This method is
        /// required by the ASP.NET Designer Support.  This method is also
        /// used in WebPart controls to avoid the WebPart.CreateChildControls
        /// overriding.
        /// </remarks>
        private void InitializeControl()
        {
            // Building the tree in OnInit, after base.OnInit, means the hidden fields exist before
            // view state is loaded and before OnPreRender writes to them.
            this.__BuildControlTree(this);
            this.Load += new System.EventHandler(this.Page_Load);
        }

        /// <summary>
        /// Eval method.
        /// </summary>
        /// <remarks>
        /// This method retrieves the value of the specified data-space expression.
        /// This method provides a shortcut for web forms programmers and will internally
        /// call System.Web.UI.DataBinder.Eval.
        /// </remarks>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected virtual object Eval(string expression)
        {
            return System.Web.UI.DataBinder.Eval(this.Page.GetDataItem(), expression);
        }

        /// <summary>
        /// Eval method.
        /// </summary>
        /// <remarks>
        /// This method retrieves the value of the specified data-space expression.
        /// This method provides a shortcut for web forms programmers and will internally
        /// call System.Web.UI.DataBinder.Eval.
        /// </remarks>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected virtual string Eval(string expression, string format)
        {
            return System.Web.UI.DataBinder.Eval(this.Page.GetDataItem(), expression, format);
        }
    }
}
