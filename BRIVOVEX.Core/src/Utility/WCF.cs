/*
 * Builds client channels to WCF services and the bindings they use. Create<T>() first looks for a
 * local implementation registered through AddServerClass. Otherwise it reads the svc path from the
 * WCFAttribute on T, joins it to Cache.WCFRoot and falls through the URI overloads. Those
 * overloads pick a binding from the URI scheme, apply proxy credentials from Cache, and return a
 * channel that is already open. The static flag _defaultCredentialsSet makes the next Create call
 * write the default web proxy's UseDefaultCredentials once after each setting change. The binding
 * factories share the same large message quotas and long timeouts, and the HTTP ones read the
 * proxy settings from Cache.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Diagnostics;
using System.Net;

namespace BRIVOVEX.Core.Utility
{
    /// <summary>
    /// This is the class for obtaining the Windows Communication Foundation Connection.
    /// </summary>
    public class WCF
    {
        /// <summary>
        /// Maps a service interface to a local class that implements it. When T is a key here,
        /// Create&lt;T&gt;() instantiates that class instead of opening a remote channel. The
        /// dictionary is static, so a registration holds for the whole AppDomain.
        /// </summary>
        static Dictionary<Type, Type> _serverClasses = new Dictionary<Type, Type>();

        public static void AddServerClass(Type interfaceType, Type classType)
        {
            // Dictionary.Add throws ArgumentException when the interface is already registered, so
            // each interface can be mapped only once.
            _serverClasses.Add(interfaceType, classType);
        }

        /// <summary>
        /// Stays false until the default web proxy has been given the current
        /// _useProxyDefaultCredentials value. The Create overloads that build endpoints check it,
        /// write the value and set it to true.
        /// </summary>
        private static bool _defaultCredentialsSet = false;
        private static bool _useProxyDefaultCredentials = true;
        public static bool UseProxyDefaultCredentials
        {
            get { return _useProxyDefaultCredentials; }
            set
            {
                _useProxyDefaultCredentials = value;
                // Clearing the flag makes the next Create call push the new value to the default
                // web proxy; setting the property alone changes nothing on the proxy.
                _defaultCredentialsSet = false;
            }
        }

        /// <summary>
        /// Attempts to retrieve the service from a service class hosted locally. If the services wcf interface doesn't
        /// exist on this machine, it will retrieve the remote WCF service interface.
        /// </summary>
        /// <typeparam name="T">IService Type to receive</typeparam>
        /// <returns>An instance of IService</returns>
        public static T Create<T>()
        {
            // A local registration wins over the attribute, so no URI, binding or network work
            // happens. The class needs a public parameterless constructor for
            // Activator.CreateInstance, and a new instance is made on every call.
            if (_serverClasses.ContainsKey(typeof (T)))
                return (T) Activator.CreateInstance(_serverClasses[typeof (T)]);

            // Throws ArgumentException if T carries no WCFAttribute. With one such as
            // "Svc/Orders.svc", the address becomes Cache.WCFRoot joined to that path.
            string serviceFile = GetServiceFile(typeof (T));
            return Create<T>(Cache.WCFRoot, serviceFile);
        } // End Create method

        /// <summary>
        /// Pulls the WCFAttribute off of the InterfaceType. The WCFAttribute is added to IService interface classes specifying the
        /// value of the svc file.
        /// </summary>
        /// <param name="InterfaceType">Interface type to examine</param>
        /// <param name="ClassType">Class type to examine</param>
        /// <returns>Value of the svc file marked in the "WCFAttribute"</returns>
        public static string GetServiceFile(Type InterfaceType, Type ClassType = null)
        {
            // An attribute on ClassType, when given, overrides the one on the interface, and only
            // the first attribute returned is used. GetCustomAttributes does not walk base
            // interfaces, so the attribute must sit on the interface itself.
            MemberInfo info;
            object[] attrs;

            if (ClassType != null)
            {
                info = ClassType;
                attrs = info.GetCustomAttributes(typeof (WCFAttribute), true);
                if (attrs.Length > 0)
                    return ((WCFAttribute) attrs[0]).SVCLocation;
            }

            info = InterfaceType;
            attrs = info.GetCustomAttributes(typeof (WCFAttribute), true);
            // A missing attribute on the interface is an error here, unlike in
            // GetSupportsStreaming, which treats it as false.
            if (attrs.Length == 0)
                throw new ArgumentException(string.Format("WCFAttribute was not specified on the interface {0}", InterfaceType));

            return ((WCFAttribute) attrs[0]).SVCLocation;
        }

        public static bool GetSupportsStreaming(Type InterfaceType)
        {
            MemberInfo info = InterfaceType;
            object[] attrs = info.GetCustomAttributes(typeof (WCFAttribute), true);
            // Only the interface is consulted, never a class. An attribute built with the
            // one-argument constructor yields false.
            if (attrs.Length == 0)
                return false;
            return ((WCFAttribute) attrs[0]).SupportsStreaming;
        }

        /// <summary>
        /// Retrieves the remote WCF service interface for the service specified and connects.
        /// </summary>
        /// <typeparam name="T">IService Type to receive</typeparam>
        /// <param name="URI">URI Address of the remote server</param>
        /// <returns>An instance of IService</returns>
        public static T Create<T>(string URI)
        {
            // Appends the attribute's svc path to URI, and the next overload also takes the
            // streaming choice from the attribute.
            return Create<T>(URI, GetServiceFile(typeof (T)));
        } // End Create method

        /// <summary>
        /// Retrieves the remote WCF service interface for the service specified and connects.
        /// </summary>
        /// <typeparam name="T">IService Type to receive</typeparam>
        /// <param name="URI">URI Address of the remote server</param>
        /// <returns>An instance of IService</returns>
        public static T Create<T>(string URI, string ServiceFile)
        {
            // Reliable sessions are never requested on this path, because the four-argument
            // overload below always passes false.
            return Create<T>(URI, ServiceFile, GetSupportsStreaming(typeof (T)));
        } // End Create method

        /// <summary>
        /// Retrieves the remote WCF service interface for the service specified and connects.
        /// </summary>
        /// <typeparam name="T">IService Type to receive</typeparam>
        /// <param name="URI">URI Address of the remote server</param>
        /// <returns>An instance of IService</returns>
        public static T Create<T>(string URI, bool SupportsStreaming, bool Reliable = false)
        {
            // URI is used as the full endpoint address with nothing appended. Reliable reaches
            // only the net.tcp binding and the non-streaming HTTP binding. The proxy flag is
            // handled before any binding is built, so it is in place when the channel opens.
            if (_defaultCredentialsSet == false)
            {
                // The object returned for the default proxy and the name "WebProxy" is changed in
                // place. If it were null, the next line would throw before the flag is set, so the
                // following call would try again.
                var proxy = Modules.GetPrivatePropertyValue<WebProxy>(WebRequest.DefaultWebProxy, "WebProxy");
                proxy.UseDefaultCredentials = _useProxyDefaultCredentials;
                _defaultCredentialsSet = true;
            }
            var address = new EndpointAddress(URI);
            
            Binding binding = null;
            switch (address.Uri.Scheme)
            {
                case "net.tcp":
                    binding = CreateTCPBinding(Reliable, SupportsStreaming);
                    break;
                case "https":
                    // WS2007HttpBinding has no transfer-mode setting, so streaming requests go to
                    // BasicHttpBinding. "https" passes Secure true to either factory.
                    binding = SupportsStreaming ? (Binding) CreateHTTPBasicBinding(true, true) : CreateHTTPBinding(Reliable, true);
                    break;
                case "http":
                    // For "http" with streaming, Secure is false, so CreateHTTPBasicBinding leaves
                    // TransferMode at buffered; streamed transfer is reached only over https.
                    binding = SupportsStreaming ? (Binding) CreateHTTPBasicBinding(false, true) : CreateHTTPBinding(Reliable, false);
                    break;
                case "net.pipe":
                    binding = CreateNamedPipeBinding(SupportsStreaming);
                    break;
                default:
                    throw new ArgumentException("Unknown protocol in URI: " + URI);
            }

            var factory = new ChannelFactory<T>(binding, address);

            // Proxy authentication credentials
            if (Cache.ProxyServer.Length > 0 && (Cache.ProxyAuthUser.Length > 0 || Cache.ProxyAuthPassword.Length > 0))
            {
                // Applied only when a proxy server is configured and a user name or password is
                // present. The same pair fills the UserName, Windows and Digest credentials, so
                // whichever scheme is requested has values.
                factory.Credentials.UserName.UserName = Cache.ProxyAuthUser;
                factory.Credentials.UserName.Password = Cache.ProxyAuthPassword;
                factory.Credentials.Windows.ClientCredential.UserName = Cache.ProxyAuthUser;
                factory.Credentials.Windows.ClientCredential.Password = Cache.ProxyAuthPassword;
                factory.Credentials.HttpDigest.ClientCredential.UserName = Cache.ProxyAuthUser;
                factory.Credentials.HttpDigest.ClientCredential.Password = Cache.ProxyAuthPassword;
            }

            // CreateChannel returns a proxy typed as T that also implements IClientChannel, which
            // is why the casts below succeed. The OperationTimeout of TimeSpan(1, 0, 0), read as
            // hours, minutes and seconds, gives each call one hour.
            var retval = factory.CreateChannel();
            ((IClientChannel) retval).OperationTimeout = new TimeSpan(1, 0, 0);
            // Open is synchronous, so connection failures throw here rather than on the first
            // service call. The Debug output appears only in builds that define DEBUG.
            Debug.Write("Starting Open: " + URI + "...");
            ((IClientChannel) retval).Open();
            Debug.WriteLine("Completed!");
            return retval;
        } // End Create

        /// <summary>
        /// Follows the same steps as the overload above, except that the address is URI plus
        /// ServiceFile and reliable sessions are always off.
        /// </summary>
        public static T Create<T>(string URI, string ServiceFile, bool SupportsStreaming)
        {
            if (_defaultCredentialsSet == false)
            {
                var proxy = Modules.GetPrivatePropertyValue<WebProxy>(WebRequest.DefaultWebProxy, "WebProxy");
                proxy.UseDefaultCredentials = _useProxyDefaultCredentials;
                _defaultCredentialsSet = true;
            }
            if (URI.EndsWith("/") == false)
                URI = URI + "/";
            var address = new EndpointAddress(URI + ServiceFile.TrimStart('/'));

            Binding binding = null;
            switch (address.Uri.Scheme)
            {
                case "net.tcp":
                    binding = CreateTCPBinding(false, SupportsStreaming);
                    break;
                case "https":
                    // Makes the same binding choice as the URI-only overload, with Reliable fixed
                    // at false.
                    binding = SupportsStreaming ? (Binding) CreateHTTPBasicBinding(true, true) : CreateHTTPBinding(false, true);
                    break;
                case "http":
                    binding = SupportsStreaming ? (Binding) CreateHTTPBasicBinding(false, true) : CreateHTTPBinding(false, false);
                    break;
                case "net.pipe":
                    binding = CreateNamedPipeBinding(SupportsStreaming);
                    break;
                default:
                    throw new ArgumentException("Unknown protocol in URI: " + URI + ServiceFile);
            }

            var factory = new ChannelFactory<T>(binding, address);

            // Proxy authentication credentials
            if (Cache.ProxyServer.Length > 0 && (Cache.ProxyAuthUser.Length > 0 || Cache.ProxyAuthPassword.Length > 0))
            {
                factory.Credentials.UserName.UserName = Cache.ProxyAuthUser;
                factory.Credentials.UserName.Password = Cache.ProxyAuthPassword;
                factory.Credentials.Windows.ClientCredential.UserName = Cache.ProxyAuthUser;
                factory.Credentials.Windows.ClientCredential.Password = Cache.ProxyAuthPassword;
                factory.Credentials.HttpDigest.ClientCredential.UserName = Cache.ProxyAuthUser;
                factory.Credentials.HttpDigest.ClientCredential.Password = Cache.ProxyAuthPassword;
            }

            // Opened at once with a one-hour operation timeout, as in the overload above.
            var retval = factory.CreateChannel();
            ((IClientChannel) retval).OperationTimeout = new TimeSpan(1, 0, 0);
            Debug.Write("Starting Open: " + URI + ServiceFile + "...");
            ((IClientChannel) retval).Open();
            Debug.WriteLine("Completed!");
            return retval;
        } // End Create

        /// <summary>
        /// Builds a TCP binding with no transport security and no client credentials. Messages,
        /// strings, arrays and bytes per read are each capped at 100,000,000.
        /// </summary>
        public static NetTcpBinding CreateTCPBinding(bool Reliable, bool IsStreaming)
        {
            var retVal = new NetTcpBinding(SecurityMode.None);
            retVal.MaxReceivedMessageSize = 100000000;
            retVal.ReaderQuotas.MaxStringContentLength = 100000000;
            retVal.ReaderQuotas.MaxArrayLength = 100000000;
            retVal.ReaderQuotas.MaxBytesPerRead = 100000000;

            // Normal
            retVal.OpenTimeout = new TimeSpan(0, 0, 0, 15);
            retVal.ReceiveTimeout = new TimeSpan(0, 0, 10, 0);
            retVal.SendTimeout = new TimeSpan(0, 0, 10, 0);

            // Loading
            retVal.OpenTimeout = new TimeSpan(0, 0, 5, 0);
            // This second group of timeouts replaces the first, so the binding ends with a
            // 5-minute open timeout and 1-day receive and send timeouts. Here TimeSpan is read as
            // days, hours, minutes and seconds, and the 15-second and 10-minute values are
            // overwritten.
            retVal.ReceiveTimeout = new TimeSpan(1, 0, 0, 0);
            retVal.SendTimeout = new TimeSpan(1, 0, 0, 0);

            retVal.Security.Transport.ClientCredentialType = TcpClientCredentialType.None;

            // Reliable sessions are unordered in both branches; Enabled is the only difference.
            if (Reliable == true)
            {
                retVal.ReliableSession.Enabled = true;
                retVal.ReliableSession.Ordered = false;
            }
            else
            {
                retVal.ReliableSession.Enabled = false;
                retVal.ReliableSession.Ordered = false;
            }

            // Without streaming, the binding keeps the default buffered transfer mode, so whole
            // messages up to MaxReceivedMessageSize are held in memory.
            if (IsStreaming)
                retVal.TransferMode = TransferMode.Streamed;

            return retVal;
        } // End CreateTCPBinding

        /// <summary>
        /// Builds the WS2007HttpBinding used for non-streaming HTTP and HTTPS. Security starts as
        /// None and becomes Transport when Secure is true or a proxy is configured, and message
        /// encoding is MTOM.
        /// </summary>
        public static WS2007HttpBinding CreateHTTPBinding(bool Reliable, bool Secure)
        {
            var retVal = new WS2007HttpBinding();
            retVal.MaxReceivedMessageSize = 100000000;
            retVal.ReaderQuotas.MaxStringContentLength = 100000000;
            retVal.ReaderQuotas.MaxArrayLength = 100000000;
            retVal.ReaderQuotas.MaxBytesPerRead = 100000000;

            retVal.OpenTimeout = new TimeSpan(0, 0, 0, 15);
            retVal.Security.Mode = SecurityMode.None;

            // A non-empty Cache.ProxyServer overrides the system proxy. The binding then sends
            // through that URI, does not bypass it for local addresses, and ignores the default
            // web proxy. new Uri throws UriFormatException if the setting is not an absolute URI.
            if (Cache.ProxyServer.Length > 0)
            {
                retVal.BypassProxyOnLocal = false;
                retVal.ProxyAddress = new Uri(Cache.ProxyServer);
                retVal.UseDefaultWebProxy = false;

                // A null ProxyAuthType counts as "1" (Basic), and any value outside "0" to "4"
                // also falls back to Basic; for example, "3" selects NTLM.
                switch (Cache.ProxyAuthType ?? "1")
                {
                    case "0":
                        retVal.Security.Transport.ProxyCredentialType = HttpProxyCredentialType.None;
                        break;
                    case "1":
                        retVal.Security.Transport.ProxyCredentialType = HttpProxyCredentialType.Basic;
                        break;
                    case "2":
                        retVal.Security.Transport.ProxyCredentialType = HttpProxyCredentialType.Digest;
                        break;
                    case "3":
                        retVal.Security.Transport.ProxyCredentialType = HttpProxyCredentialType.Ntlm;
                        break;
                    case "4":
                        retVal.Security.Transport.ProxyCredentialType = HttpProxyCredentialType.Windows;
                        break;
                    default:
                        retVal.Security.Transport.ProxyCredentialType = HttpProxyCredentialType.Basic;
                        break;
                }
                // A proxy override requires HTTPS. With Secure false this throws
                // ApplicationException, so plain http plus a configured proxy server produces no
                // binding.
                if (Secure == false)
                    throw new ApplicationException("When using a proxy override you must use HTTPS to access the service site.");
                retVal.Security.Mode = SecurityMode.Transport;
            } // End if proxy override
            else
            {
                // Without a proxy, https gets transport security and http stays at
                // SecurityMode.None.
                if (Secure == true)
                    retVal.Security.Mode = SecurityMode.Transport;
            } // End else

            // Normal
            retVal.ReceiveTimeout = new TimeSpan(0, 0, 10, 0);
            retVal.SendTimeout = new TimeSpan(0, 0, 10, 0);

            // Loading
            retVal.ReceiveTimeout = new TimeSpan(1, 0, 0, 0);
            // As in the TCP binding, these later values replace the 10-minute ones, leaving 1-day
            // receive and send timeouts. The open timeout stays at 15 seconds here.
            retVal.SendTimeout = new TimeSpan(1, 0, 0, 0);

            retVal.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;

            // MTOM encoding sends large binary content as raw parts rather than as base64 text.
            retVal.MessageEncoding = WSMessageEncoding.Mtom;

            // Reliable sessions are enabled only for unsecured HTTP; with Secure true, the
            // Reliable flag has no effect.
            if (Reliable == true && Secure == false)
            {
                retVal.ReliableSession.Enabled = true;
                retVal.ReliableSession.Ordered = false;
            }
            else
            {
                retVal.ReliableSession.Enabled = false;
                retVal.ReliableSession.Ordered = false;
            }

            return retVal;
        } // End CreateHTTPBinding

        /// <summary>
        /// Builds a named-pipe binding with security mode None and protection level None. Its
        /// quotas, timeouts and streaming follow CreateTCPBinding, and it has no proxy or
        /// reliability options.
        /// </summary>
        public static NetNamedPipeBinding CreateNamedPipeBinding(bool IsStreaming)
        {
            var retVal = new NetNamedPipeBinding(NetNamedPipeSecurityMode.None);
            retVal.MaxReceivedMessageSize = 100000000;
            retVal.ReaderQuotas.MaxStringContentLength = 100000000;
            retVal.ReaderQuotas.MaxArrayLength = 100000000;
            retVal.ReaderQuotas.MaxBytesPerRead = 100000000;

            // Normal
            retVal.OpenTimeout = new TimeSpan(0, 0, 0, 15);
            retVal.ReceiveTimeout = new TimeSpan(0, 0, 10, 0);
            retVal.SendTimeout = new TimeSpan(0, 0, 10, 0);

            // Loading
            retVal.OpenTimeout = new TimeSpan(0, 0, 5, 0);
            // The second set of timeouts again wins: 5-minute open, and 1-day receive and send.
            retVal.ReceiveTimeout = new TimeSpan(1, 0, 0, 0);
            retVal.SendTimeout = new TimeSpan(1, 0, 0, 0);

            retVal.Security.Transport.ProtectionLevel = System.Net.Security.ProtectionLevel.None;

            if (IsStreaming)
                retVal.TransferMode = TransferMode.Streamed;

            return retVal;
        } // End CreateNamedPipeBinding

        /// <summary>
        /// Builds the BasicHttpBinding used for every streaming HTTP request from the Create
        /// overloads, which always pass IsStreaming true. Proxy handling and the security rules
        /// match CreateHTTPBinding.
        /// </summary>
        public static BasicHttpBinding CreateHTTPBasicBinding(bool Secure, bool IsStreaming)
        {
            var retVal = new BasicHttpBinding();
            retVal.MaxReceivedMessageSize = 100000000;
            // Only the secure streaming case gets the 100,000-byte buffer. Every other case
            // buffers whole messages, and buffered mode requires MaxBufferSize to equal
            // MaxReceivedMessageSize, here 100,000,000.
            if (IsStreaming == true && Secure == true)
                retVal.MaxBufferSize = 100000; // Cannot set to large value when secure
            else
                retVal.MaxBufferSize = 100000000;
            // Caps the pooled buffer memory at 524,288 bytes.
            retVal.MaxBufferPoolSize = 524288;
            retVal.ReaderQuotas.MaxStringContentLength = 100000000;
            retVal.ReaderQuotas.MaxArrayLength = 100000000;
            retVal.ReaderQuotas.MaxBytesPerRead = 100000000;

            retVal.OpenTimeout = new TimeSpan(0, 0, 0, 15);
            retVal.Security.Mode = BasicHttpSecurityMode.None;

            if (Cache.ProxyServer.Length > 0)
            {
                retVal.BypassProxyOnLocal = false;
                retVal.ProxyAddress = new Uri(Cache.ProxyServer);
                retVal.UseDefaultWebProxy = false;

                switch (Cache.ProxyAuthType ?? "1")
                {
                    case "0":
                        retVal.Security.Transport.ProxyCredentialType = HttpProxyCredentialType.None;
                        break;
                    case "1":
                        retVal.Security.Transport.ProxyCredentialType = HttpProxyCredentialType.Basic;
                        break;
                    case "2":
                        retVal.Security.Transport.ProxyCredentialType = HttpProxyCredentialType.Digest;
                        break;
                    case "3":
                        retVal.Security.Transport.ProxyCredentialType = HttpProxyCredentialType.Ntlm;
                        break;
                    case "4":
                        retVal.Security.Transport.ProxyCredentialType = HttpProxyCredentialType.Windows;
                        break;
                    default:
                        retVal.Security.Transport.ProxyCredentialType = HttpProxyCredentialType.Basic;
                        break;
                }
                // Same rule as the WS binding: a configured proxy with Secure false throws
                // ApplicationException.
                if (Secure == false)
                    throw new ApplicationException("When using a proxy override you must use HTTPS to access the service site.");
                retVal.Security.Mode = BasicHttpSecurityMode.Transport;
            } // End if proxy override
            else
            {
                if (Secure == true)
                    retVal.Security.Mode = BasicHttpSecurityMode.Transport;
            } // End else

            // Normal
            retVal.ReceiveTimeout = new TimeSpan(0, 0, 10, 0);
            retVal.SendTimeout = new TimeSpan(0, 0, 10, 0);

            // Loading
            retVal.ReceiveTimeout = new TimeSpan(1, 0, 0, 0);
            retVal.SendTimeout = new TimeSpan(1, 0, 0, 0);

            retVal.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;

            retVal.MessageEncoding = WSMessageEncoding.Mtom;

            // Streamed transfer needs both flags. For http callers, where Secure is false, the
            // binding stays buffered even though streaming was asked for.
            if (IsStreaming == true && Secure == true)
                retVal.TransferMode = TransferMode.Streamed;

            return retVal;
        } // End CreateHTTPBasicBinding
    } // End WCF
} // End Namespace
