// Stand-in for Microsoft.Web.Administration, written from this program's calls:
// BRIVOVEX.Core.Deployment ccDeploymentServerSpec.LoadIISServerInfo opens ServerManager.OpenRemote(serverName), walks
// Sites (Site.Name, Site.Applications -> Application.Path) and ApplicationPools
// (ApplicationPool.Name), and on any exception shows "Error connecting to IIS: ..." and leaves its
// lists empty. IDeployment3.cs and ccDeploymentStepByStep only import the namespace.
// This stand-in reads the sites, their applications and the application pools from the server's
// IIS configuration file, \\<server>\admin$\System32\inetsrv\config\applicationHost.config (for
// "localhost", "." or this machine's name: %windir%\System32\inetsrv\config\applicationHost.config).
// Reading it needs administrator rights on that server; when the file cannot be read, Sites and
// ApplicationPools throw the file error, which the caller shows. It does not talk to IIS itself
// and changes nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    public sealed class ServerManager
    {
        private readonly string _serverName;
        private XDocument _config;

        private ServerManager(string serverName)
        {
            _serverName = serverName;
        }

        /// <summary>Names the server; its configuration is read when Sites or ApplicationPools is first read.</summary>
        public static ServerManager OpenRemote(string serverName)
        {
            if (serverName == null)
                throw new ArgumentNullException("serverName");
            if (serverName.Trim().Length == 0)
                throw new ArgumentException("A server name is needed.", "serverName");
            return new ServerManager(serverName);
        }

        /// <summary>The configuration's sites/site elements.</summary>
        public SiteCollection Sites
        {
            get { return new SiteCollection(Section("sites").Elements("site").Select(x => new Site(x))); }
        }

        /// <summary>The configuration's applicationPools/add elements.</summary>
        public ApplicationPoolCollection ApplicationPools
        {
            get { return new ApplicationPoolCollection(Section("applicationPools").Elements("add").Select(x => new ApplicationPool { Name = (string)x.Attribute("name") })); }
        }

        private IEnumerable<XElement> Section(string name)
        {
            if (_config == null)
                _config = XDocument.Load(ConfigPath());
            return _config.Root.Elements("system.applicationHost").Elements(name);
        }

        private string ConfigPath()
        {
            bool local = _serverName == "." || string.Equals(_serverName, "localhost", StringComparison.OrdinalIgnoreCase)
                || string.Equals(_serverName, Environment.MachineName, StringComparison.OrdinalIgnoreCase);
            string windows = local ? Environment.GetFolderPath(Environment.SpecialFolder.Windows) : @"\\" + _serverName + @"\admin$";
            return Path.Combine(windows, @"System32\inetsrv\config\applicationHost.config");
        }
    }

    /// <summary>A read-only list, as the caller only enumerates it.</summary>
    public abstract class ReadOnlyItemCollection<T> : IEnumerable<T>
    {
        private readonly List<T> _items;

        internal ReadOnlyItemCollection(IEnumerable<T> items)
        {
            _items = items.ToList();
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
        internal SiteCollection(IEnumerable<Site> items) : base(items)
        {
        }
    }

    public sealed class ApplicationCollection : ReadOnlyItemCollection<Application>
    {
        internal ApplicationCollection(IEnumerable<Application> items) : base(items)
        {
        }
    }

    public sealed class ApplicationPoolCollection : ReadOnlyItemCollection<ApplicationPool>
    {
        internal ApplicationPoolCollection(IEnumerable<ApplicationPool> items) : base(items)
        {
        }
    }

    /// <summary>A site element: its name and its application elements.</summary>
    public sealed class Site
    {
        private readonly ApplicationCollection _applications;

        internal Site(XElement site)
        {
            Name = (string)site.Attribute("name");
            _applications = new ApplicationCollection(site.Elements("application").Select(x => new Application { Path = (string)x.Attribute("path") }));
        }

        public string Name { get; private set; }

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
