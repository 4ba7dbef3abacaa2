/*
 * Holds an access token and a refresh token, each with an expiry stored as an absolute local time,
 * while the expiry properties take and report seconds relative to the current clock.
 */
using System;

namespace RENDABEX.VPC_Auth_Service_API
{
    public class OAuthToken
    {
        private string m_token;
        private string m_refreshToken;
        private DateTime m_expire;
        private DateTime m_refreshExpire;
        public string Token { get {return m_token;} set{m_token=value;} }
        public string RefreshToken { get {return m_refreshToken;} set{m_refreshToken=value;} }
        /// <summary>
        /// Setting 3600 stores now plus one hour; reading it later returns the seconds left, which
        /// turn negative once that time passes, when isExpire becomes true.
        /// </summary>
        public double ExpireIn {get{return (m_expire.Subtract(DateTime.Now)).TotalSeconds;} set{m_expire=DateTime.Now.AddSeconds(value);}}
        public bool isExpire { get { return ( DateTime.Now > m_expire );}}
        public double RefreshExpireIn {get{return (m_refreshExpire.Subtract(DateTime.Now)).TotalSeconds;} set{m_refreshExpire=DateTime.Now.AddSeconds(value);}}
    
        public bool isRefreshExpire { get { return ( DateTime.Now > m_refreshExpire );}}

    }
}
