/*
 * Hosts service classes as WCF ServiceHosts at each base URI joined with the class's svc path.
 * AddService fills a class-to-interface map, and StartServices either starts every entry on the
 * calling thread or spawns a thread. That thread creates a "WCFServices" AppDomain, builds a
 * second WCFHost there through MarshalByRefObject remoting, and asks it to open each host while
 * this instance reports progress. Status and completion events reach WPF handlers through their
 * dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.ServiceModel;
using System.Threading;
using System.Windows.Threading;
using System.IO;
using System.ServiceProcess;
using System.Windows;

namespace BRIVOVEX.Core.Utility
{
    public class WCFHost : MarshalByRefObject
    {
        public delegate void evtUpdateStatus(string StatusText);
        public delegate void evtStartComplete();

        string[] _baseURIs;
        /// <summary>
        /// Static, and set only by the threaded start; UpdateServiceDomainAppConfig throws
        /// NullReferenceException if called before that.
        /// </summary>
        private static AppDomain serviceDomain;

        public event evtUpdateStatus UpdateStatus;
        public event evtStartComplete StartComplete;

        private bool _startComplete = false;
        public bool StartupComplete
        {
            get { return _startComplete; }
        }

        /// <summary>
        /// Keyed by class type with the interface as value, the reverse of WCF's server-class map,
        /// so each class can be added once.
        /// </summary>
        public Dictionary<Type, Type> _services = new Dictionary<Type, Type>();
        
        public WCFHost()
        {
        }

        /// <summary>
        /// Updates the service domain app configuration.
        /// </summary>
        public static void UpdateServiceDomainAppConfig()
        {
            // DoCallBack runs RefreshConfig inside the service domain, so that domain rereads its
            // appSettings section. RefreshConfig is static, so no instance has to cross the domain
            // boundary.
            serviceDomain.DoCallBack(RefreshConfig);
        } // End UpdateServiceDomainAppConfig method

        public static void RefreshConfig()
        {
            ConfigurationManager.RefreshSection("appSettings");
        }

        public WCFHost(params string[] BaseURIs)
        {
            _baseURIs = BaseURIs;
        }

        public void SetBaseURIs(params string[] BaseURIs)
        {
            _baseURIs = BaseURIs;
        }

        public void AddService(Type ClassType, Type InterfaceType)
        {
            _services.Add(ClassType, InterfaceType);
        }

        public void StartServices(bool StartInNewThread)
        {
            // The threaded path runs in another AppDomain and catches its own errors. The direct
            // path uses this domain, lets the first exception escape and then skips
            // OnStartComplete.
            if (StartInNewThread)
            {
                Thread t = new Thread(StartServicesThread);
                t.Start();
            }
            else
            {
                StartServices();
            }
        } // End StartService method

        private void StartServices()
        {
            foreach (KeyValuePair<Type, Type> pair in _services)
                StartSingleHost(pair.Key, pair.Value);

            OnStartComplete();
        } // End StartService method

        private void StartServicesThread()
        {
            try
            {
                serviceDomain = AppDomain.CreateDomain("WCFServices");
                // The assembly name must match the one that holds WCFHost. The result is a proxy,
                // so SetBaseURIs and StartSingleHost run in the new domain, and the base URIs are
                // copied there before any host starts.
                WCFHost host = (WCFHost) serviceDomain.CreateInstanceAndUnwrap("BRIVOVEX.Core", typeof (WCFHost).FullName);
                host.SetBaseURIs(_baseURIs);

                OnUpdateStatus("Service End Points:\n");
                foreach (string uri in _baseURIs)
                {
                    OnUpdateStatus("Running at: " + uri + "\n");
                }
                OnUpdateStatus("\n");
                // This instance's map is walked here, because the remote instance's own map starts
                // empty.
                foreach (KeyValuePair<Type, Type> pair in _services)
                {
                    OnUpdateStatus("Starting service: " + WCF.GetServiceFile(pair.Value, pair.Key));
                    host.StartSingleHost(pair.Key, pair.Value);
                    OnUpdateStatus(" STARTED\r\n");
                }
            }
            catch (Exception ex)
            {
                // Any failure stops the loop and shows a message box, and StartComplete still
                // fires, so StartupComplete being true does not mean every host opened.
                MessageBox.Show("Error starting service: " + ex);
            }
            OnStartComplete();
        }

        public void StartSingleHost(Type ClassType, Type InterfaceType)
        {
            
            // Runs in whichever domain the call lands in. The first time there, the server DLL is
            // read from a path relative to the working directory and its cache storage class is
            // created.
            if (Cache.CacheStorage == null)
            {
                AppDomain.CurrentDomain.Load(File.ReadAllBytes("BRIVOVEX.Core.Server.DLL"));
                Cache.CacheStorage = (ICacheStorage)Activator.CreateInstance("BRIVOVEX.Core.Server", "BRIVOVEX.Core.Server.WCFCacheStorage").Unwrap();
            }

            OnUpdateStatus("Starting service: ");
            
            string URISuffix = WCF.GetServiceFile(InterfaceType, ClassType);
            OnUpdateStatus(URISuffix);
            
            List<Uri> EndPoints = new List<Uri>();
            foreach (string uri in _baseURIs)
            {
                if (uri.EndsWith("/")) EndPoints.Add(new Uri(uri + URISuffix));
                else EndPoints.Add(new Uri(uri + "/" + URISuffix));
            }

            var host = new ServiceHost(ClassType, EndPoints.ToArray()); // <== Enables From WCF configuration file retrieval
            host.Open();

            OnUpdateStatus(" STARTED\r\n");
        } // End StartSingleHost method

        private void OnUpdateStatus(string Status)
        {
            if (UpdateStatus != null)
            {
                foreach (Delegate d in UpdateStatus.GetInvocationList())
                {
                    // Handlers on WPF objects run synchronously on their own dispatcher thread,
                    // because the threaded start raises events off the UI thread. Static handlers
                    // have a null Target and are called directly, like any other handler.
                    if (d.Target is DispatcherObject)
                    {
                        ((DispatcherObject) d.Target).Dispatcher.Invoke(Delegate.CreateDelegate(typeof(evtUpdateStatus), d.Target, d.Method), Status);
                    }
                    else
                        ((evtUpdateStatus) d)(Status);
                } // End foreach
            } // End if
        } // End OnUpdateStatus method

         private void OnStartComplete()
        {
            // Set before handlers run, so a handler that reads StartupComplete sees true.
            _startComplete = true;
            if (StartComplete != null)
            {
                foreach (Delegate d in StartComplete.GetInvocationList())
                {
                    if (d.Target is DispatcherObject)
                    {
                        ((DispatcherObject) d.Target).Dispatcher.Invoke(Delegate.CreateDelegate(typeof(evtStartComplete), d.Target, d.Method));
                    }
                    else
                        ((evtStartComplete) d)();
                } // End foreach
            } // End if
        } // End OnStartComplete method
    } // End WCFHost class
} // End DG
