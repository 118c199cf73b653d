/*
 * Reads this AppDomain's configuration file and takes the name attribute of every element named
 * "service", at any depth. It resolves those names to types in the current directory through
 * Modules, then opens a ServiceHost for each type. Deriving from MarshalByRefObject lets another
 * AppDomain call StartHost.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;

namespace BRIVOVEX.Core.Utility {
    public class WCFHostDomain : MarshalByRefObject {
        List<ServiceHost> _services = new List<ServiceHost>();

        public void StartHost() {

            #region Find Service Configutation From Config File

            List<string> servicesToStart = new List<string>();
            string configFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;

            System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(configFile);
            // A null resolver stops the reader from fetching external resources.
            reader.XmlResolver = null;
            while (reader.Read()) {
                switch (reader.NodeType) {
                    case System.Xml.XmlNodeType.Element:
                        if (reader.Name == "service") servicesToStart.Add(reader.GetAttribute("name"));
                        break;
                }
            }

            #endregion

            var startups = Modules.GetModuleTypesByName(Environment.CurrentDirectory, servicesToStart.ToArray());

            foreach (var startup in startups) {
                StartService(startup);
            }

        }


        private void StartService(Type type) {
            System.Diagnostics.Debug.WriteLine(string.Format("Starting WCF service {0}", type.Name));

            ServiceHost host = new ServiceHost(type);
            // Keeping the hosts in _services holds a reference to each one.
            _services.Add(host);
            host.Open();

        }

    }

}
