using System;
using System.Data.SqlClient;

namespace TALLENEX.Shared.DatabaseAccess
{
    /// <summary>
    /// Contains the Proxy information for connection through a Proxy
    /// </summary>
    [Serializable]
	public class Proxy : ICloneable
    {
        #region Constructors

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="gateway">ProxyGateWay</param>
		/// <param name="username">ProxyUserName</param>
		/// <param name="password">ProxyPassword</param>
		/// <param name="domain">ProxyDomain</param>
        public Proxy(string gateway,string username, string password, string domain)
        {
            this.mProxyGateWay	= gateway;
            this.mProxyUserName	= username;
            this.mProxyPassword	= password;
            this.mProxyDomain	= domain;
            // UseProxy is derived from the gateway only here. Setting ProxyGateWay later leaves
            // UseProxy unchanged, so the two must be set together.
            if (!string.IsNullOrEmpty(gateway))
            {
                mUseProxy = true;
            }
        }

		/// <summary>
		/// Private constructor for the cloning of the object, implementing ICloneable
		/// </summary>
		/// <param name="right">Object to be copied</param>
		private Proxy(Proxy right)
		{
			// Every member is a string or a bool, so copying them one by one gives a Proxy that
			// changes independently of the source.
			this.mProxyGateWay	= right.ProxyGateWay;
			this.mProxyUserName = right.ProxyUserName;
			this.mProxyPassword = right.ProxyPassword;
			// This reads the field rather than the property, and the value is the same.
			this.mProxyDomain	= right.mProxyDomain;
			this.mUseProxy		= right.UseProxy;
		}

        #endregion

		#region Properties
		/// <summary>
		/// Gets/Sets the value for the Proxy Gateway
		/// </summary>
        public string ProxyGateWay
        {
            set { mProxyGateWay = value; }
            get { return mProxyGateWay;}
        }

		/// <summary>
		/// Gets/Sets the value for the Proxy User Name
		/// </summary>
        public string ProxyUserName
        {
            set { mProxyUserName = value; }
            get { return mProxyUserName; }
        }

		/// <summary>
		/// Gets/Sets the value for the Proxy Password
		/// </summary>
        public string ProxyPassword
        {
            set { mProxyPassword = value; }
            get { return mProxyPassword; }
        }

		/// <summary>
		/// Gets/Sets the value for the Proxy Domain
		/// </summary>
        public string ProxyDomain
        {
            set { mProxyDomain = value; }
            get { return mProxyDomain;}
        }

		/// <summary>
		/// Gets/Sets the value determining weather to use the proxy or not
		/// </summary>
        public bool UseProxy
        {
            set { mUseProxy = value; }
            get { return mUseProxy; }
        }
		#endregion

		#region ICLoneable Implementation		
		/// <summary>
		/// Implements the ICloneable Interface
		/// </summary>
        public object Clone()
		{
			// Shallow copy the object
			Proxy proxy	= new Proxy(this);
			return proxy;
		}
		#endregion

        #region Context Members
        /// <summary>
        /// Fields start empty, but the constructor and the setters accept null, so callers cannot
        /// assume a member is non-null.
        /// </summary>
        private string mProxyGateWay	= string.Empty;
        private string mProxyUserName	= string.Empty;
        private string mProxyPassword	= string.Empty;
        private string mProxyDomain		= string.Empty;
        private bool mUseProxy			= false;
        #endregion
    }

}
