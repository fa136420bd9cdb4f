/*
 * Runs the redirect web part through a real ASP.NET page request on the stubbed SharePoint context
 * and checks what it writes. View builds a site with two groups (Owners holding alice, Members
 * holding bob), makes it the current context, sets the part's three settings, processes the page
 * and returns the HTML. The tests check the hidden redirect field, the editor part's show-and-save
 * round trip, and that the part converts to the page holding it.
 */
using System;
using System.IO;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Microsoft.SharePoint;
using NORVARO.SharePoint.WebParts.SandboxRedirect.SandboxRedirectWebPart;
using Xunit;

public class SandboxRedirectWebPartTests
{
    // A page that holds the part and renders its contents as a zone would.
    class HostPage : Page
    {
        /// <summary>
        /// The ID "part" gives the part's children the "part$" name prefix that the assertions
        /// match, as in part$hdnRedirectUrl.
        /// </summary>
        public readonly SandboxRedirectWebPart Part = new SandboxRedirectWebPart { ID = "part" };

        protected override void OnInit(EventArgs e)
        {
            PlaceHolder zone = new PlaceHolder();
            zone.Controls.Add(Part);
            // Only the part's child controls are written, so the output holds the part's fields
            // without any wrapper around the part.
            zone.SetRenderMethodDelegate((writer, container) =>
            {
                foreach (Control child in ((Control)Part).Controls)
                    child.RenderControl(writer);
            });
            Controls.Add(zone);
            base.OnInit(e);
        }
    }

    /// <summary>
    /// The hidden field ending right after its name, with no value attribute, means no redirect
    /// address was written.
    /// </summary>
    const string Empty = "name=\"part$hdnRedirectUrl\" />";

    /// <summary>
    /// Each call replaces the per-thread SPContext.Current, so a page only sees the site built for
    /// it. The defaults give an active part listing both groups with address /target.
    /// </summary>
    static string View(HostPage page, SPUser user, bool isActive = true, string groups = "Owners,Members", string url = "/target")
    {
        SPWeb web = new SPWeb { CurrentUser = user };
        web.SiteGroups.Add("Owners", "alice");
        web.SiteGroups.Add("Members", "bob");
        SPContext.Current = new SPContext(web);
        page.Part.IsActive = isActive;
        page.Part.SharePointGroups = groups;
        page.Part.RedirectUrl = url;
        StringWriter output = new StringWriter();
        // The empty query string makes this a plain GET, so the part renders from the settings
        // above rather than from posted values.
        page.ProcessRequest(new HttpContext(new HttpRequest("default.aspx", "http://localhost/default.aspx", ""), new HttpResponse(output)));
        return output.ToString();
    }

    [Fact]
    public void RedirectsOnlyAMemberOfAListedGroupWhenSwitchedOnWithAnAddress()
    {
        // bob is in Members, the part is on and has an address, so the field carries /target.
        Assert.Contains("name=\"part$hdnRedirectUrl\" value=\"/target\"", View(new HostPage(), new SPUser("bob")));

        // dave is in no group; the next lines switch the part off, clear the address, drop the
        // user and use an empty login, each leaving the field empty.
        Assert.Contains(Empty, View(new HostPage(), new SPUser("dave")));
        Assert.Contains(Empty, View(new HostPage(), new SPUser("bob"), isActive: false));
        Assert.Contains(Empty, View(new HostPage(), new SPUser("bob"), url: ""));
        Assert.Contains(Empty, View(new HostPage(), null));
        Assert.Contains(Empty, View(new HostPage(), new SPUser("")));
        // Names are looked up as written: one that no site group has, " Members" among them, is skipped.
        Assert.Contains("value=\"/target\"", View(new HostPage(), new SPUser("bob"), groups: "Owners, Members,Nobody,,Members,"));
    }

    [Fact]
    public void ToolPaneShowsTheSettingsAndSavesWhatIsTyped()
    {
        SandboxRedirectWebPart part = new SandboxRedirectWebPart { ID = "part", IsActive = true, SharePointGroups = "Owners,Members", RedirectUrl = "/target" };
        // Mono's WebPart lacks CreateEditorParts, so the call is bound at run time to the part's own.
        EditorPartCollection editors = ((dynamic)part).CreateEditorParts();
        // Exactly one editor part is expected, named from the part's ID plus "_editorPart1".
        RedirectEditorToolPart editor = Assert.IsType<RedirectEditorToolPart>(Assert.Single(editors));
        Assert.Equal("part_editorPart1", editor.ID);
        // Sets the private webPartToEdit field by reflection, because no editor zone assigns the
        // edited part here; SyncChanges and ApplyChanges work on that part.
        typeof(EditorPart).GetField("webPartToEdit", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(editor, part);

        editor.SyncChanges();
        StringWriter html = new StringWriter();
        editor.RenderControl(new HtmlTextWriter(html));
        Assert.Contains("<b>SharePoint Group</b><br /><input type=\"text\" value=\"Owners,Members\"", html.ToString());
        Assert.Contains("<b>Redirect URL</b><br /><input type=\"text\" value=\"/target\"", html.ToString());
        Assert.Contains("<option selected=\"selected\" value=\"True\">", html.ToString());

        // The fields are taken by position: group names, redirect address, then the on/off list.
        ControlCollection fields = ((Control)editor).Controls;
        ((TextBox)fields[0]).Text = "Members";
        ((TextBox)fields[1]).Text = "/elsewhere";
        ((DropDownList)fields[2]).SelectedValue = "False";
        // The list's "False" comes back as the bool false on IsActive.
        Assert.True(editor.ApplyChanges());
        Assert.Equal(new object[] { "Members", "/elsewhere", false }, new object[] { part.SharePointGroups, part.RedirectUrl, part.IsActive });
    }

    [Fact]
    public void ConvertsToTheTemplateControlOfThePageThatHoldsIt()
    {
        HostPage page = new HostPage();
        // Processing the page places the part in its control tree before the conversion is
        // checked.
        View(page, null);
        TemplateControl template = page.Part;
        Assert.Same(page, template);
        // A null part converts to a null TemplateControl.
        template = (SandboxRedirectWebPart)null;
        Assert.Null(template);
    }
}
