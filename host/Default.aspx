<%-- Stands in for SharePoint: the page that holds the web part and its tool pane (?edit=1), the
     site's groups, the signed-in user (?user=) and the part's settings, kept in application state. --%>
<%@ Page Language="C#" %>
<%@ Import Namespace="System.Reflection" %>
<%@ Import Namespace="System.Web.UI.WebControls.WebParts" %>
<%@ Import Namespace="Microsoft.SharePoint" %>
<%@ Import Namespace="NORVARO.SharePoint.WebParts.SandboxRedirect.SandboxRedirectWebPart" %>
<script runat="server">
    SandboxRedirectWebPart part = new SandboxRedirectWebPart { ID = "part" };
    RedirectEditorToolPart editor;

    protected override void OnInit(EventArgs e)
    {
        SPWeb web = new SPWeb();
        web.SiteGroups.Add("Owners", "alice");
        web.SiteGroups.Add("Members", "bob", "carol");
        if (!string.IsNullOrEmpty(Request.QueryString["user"]))
            web.CurrentUser = new SPUser(Request.QueryString["user"]);
        SPContext.Current = new SPContext(web);

        part.IsActive = Application["IsActive"] as bool? ?? false;
        part.SharePointGroups = (string)Application["SharePointGroups"];
        part.RedirectUrl = (string)Application["RedirectUrl"];
        // Mono cannot render a WebPart itself: the zone renders the part's contents.
        zone.Controls.Add(part);
        zone.SetRenderMethodDelegate((writer, container) =>
        {
            foreach (Control child in ((Control)part).Controls)
                child.RenderControl(writer);
        });

        if (Request.QueryString["edit"] == "1")
        {
            editor = (RedirectEditorToolPart)part.CreateEditorParts()[0];
            // Mono has no EditorZone: set what a zone would.
            typeof(EditorPart).GetField("webPartToEdit", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(editor, part);
            typeof(EditorPart).GetField("zone", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(editor, pane);
            pane.Controls.AddAt(0, editor);
            pane.Visible = true;
        }
        base.OnInit(e);
    }

    protected override void OnLoad(EventArgs e)
    {
        if (editor != null && !IsPostBack)
            editor.SyncChanges();
        base.OnLoad(e);
    }

    void Apply(object sender, EventArgs e)
    {
        editor.ApplyChanges();
        Application["IsActive"] = part.IsActive;
        Application["SharePointGroups"] = part.SharePointGroups;
        Application["RedirectUrl"] = part.RedirectUrl;
    }
</script>
<html>
<head><title>Sandbox redirect web part</title></head>
<body>
    <form runat="server">
        <asp:PlaceHolder id="zone" runat="server" />
        <p>This is the page that holds the part.</p>
        <asp:PlaceHolder id="pane" runat="server" Visible="false">
            <asp:Button runat="server" Text="Apply" OnClick="Apply" />
        </asp:PlaceHolder>
    </form>
</body>
</html>
