// Stand-in for Microsoft.Web.Administration, written from this program's calls:
// 002 ccDeploymentServerSpec.LoadIISServerInfo opens ServerManager.OpenRemote(serverName), walks
// Sites (Site.Name, Site.Applications -> Application.Path) and ApplicationPools
// (ApplicationPool.Name), and on any exception shows "Error connecting to IIS: ..." and leaves its
// lists empty. IDeployment3.cs and ccDeploymentStepByStep only import the namespace. This stand-in
// cannot administer another machine's IIS, so reading Sites or ApplicationPools throws a
// NotSupportedException that says so.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Web.Administration
{
    public sealed class ServerManager : IDisposable
    {
        private readonly string _serverName;

        private ServerManager(string serverName)
        {
            _serverName = serverName;
        }

        /// <summary>Names the server; nothing is contacted until Sites or ApplicationPools is read.</summary>
        public static ServerManager OpenRemote(string serverName)
        {
            if (serverName == null)
                throw new ArgumentNullException("serverName");
            if (serverName.Trim().Length == 0)
                throw new ArgumentException("A server name is needed.", "serverName");
            return new ServerManager(serverName);
        }

        public SiteCollection Sites
        {
            get { throw NoIis("its web sites"); }
        }

        public ApplicationPoolCollection ApplicationPools
        {
            get { throw NoIis("its application pools"); }
        }

        public void Dispose()
        {
        }

        private NotSupportedException NoIis(string what)
        {
            return new NotSupportedException("Cannot read " + what + " from IIS on '" + _serverName
                + "': this build uses a stand-in for Microsoft.Web.Administration, which does not connect to IIS.");
        }
    }

    /// <summary>A read-only list, as the caller only enumerates it.</summary>
    public abstract class ReadOnlyItemCollection<T> : IEnumerable<T>
    {
        private readonly List<T> _items = new List<T>();

        internal ReadOnlyItemCollection()
        {
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public sealed class SiteCollection : ReadOnlyItemCollection<Site>
    {
        internal SiteCollection()
        {
        }
    }

    public sealed class ApplicationCollection : ReadOnlyItemCollection<Application>
    {
        internal ApplicationCollection()
        {
        }
    }

    public sealed class ApplicationPoolCollection : ReadOnlyItemCollection<ApplicationPool>
    {
        internal ApplicationPoolCollection()
        {
        }
    }

    public sealed class Site
    {
        private readonly ApplicationCollection _applications = new ApplicationCollection();

        internal Site()
        {
        }

        public string Name { get; internal set; }

        public ApplicationCollection Applications
        {
            get { return _applications; }
        }
    }

    public sealed class Application
    {
        internal Application()
        {
        }

        /// <summary>The application's virtual path, "/" for a site's root application.</summary>
        public string Path { get; internal set; }
    }

    public sealed class ApplicationPool
    {
        internal ApplicationPool()
        {
        }

        public string Name { get; internal set; }
    }
}
