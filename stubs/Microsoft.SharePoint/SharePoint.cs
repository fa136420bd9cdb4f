// Stand-in for SharePoint's server object model, which these machines lack: only what the web
// part calls, plus what a host needs to fill it (the current context and user, a site's groups).
using System;
using System.Collections.Generic;

namespace Microsoft.SharePoint
{
    public class SPContext
    {
        [ThreadStatic]
        private static SPContext current;

        public SPContext(SPWeb web)
        {
            Web = web;
        }

        /// <summary>
        /// Settable and kept per thread in this stub; SharePoint's own Current is read-only and
        /// comes from the current HTTP request.
        /// </summary>
        public static SPContext Current
        {
            get { return current; }
            set { current = value; }
        }

        public SPWeb Web { get; private set; }
    }

    public class SPWeb
    {
        public SPWeb()
        {
            SiteGroups = new SPGroupCollection(this);
        }

        public SPUser CurrentUser { get; set; }

        public SPGroupCollection SiteGroups { get; private set; }
    }

    public class SPGroupCollection
    {
        private readonly SPWeb web;
        private readonly Dictionary<string, SPGroup> groups = new Dictionary<string, SPGroup>();

        internal SPGroupCollection(SPWeb web)
        {
            this.web = web;
        }

        public SPGroup this[string name]
        {
            get
            {
                SPGroup group;
                if (!groups.TryGetValue(name, out group))
                    throw new SPException("No site group is named \"" + name + "\".");
                return group;
            }
        }

        public void Add(string name, params string[] memberLoginNames)
        {
            groups[name] = new SPGroup(web, memberLoginNames);
        }
    }

    public class SPGroup
    {
        private readonly SPWeb web;
        private readonly List<string> members;

        internal SPGroup(SPWeb web, IEnumerable<string> memberLoginNames)
        {
            this.web = web;
            members = new List<string>(memberLoginNames);
        }

        public bool ContainsCurrentUser
        {
            get { return web.CurrentUser != null && members.Contains(web.CurrentUser.LoginName); }
        }
    }

    public class SPException : Exception
    {
        public SPException(string message) : base(message)
        {
        }
    }

    public class SPUser
    {
        public SPUser(string loginName)
        {
            LoginName = loginName;
        }

        public string LoginName { get; private set; }
    }
}
