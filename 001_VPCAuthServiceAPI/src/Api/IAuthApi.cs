using System;
using RestSharp;
using VPC_AuthService_API.Client;
using VPC_AuthService_API.Model;

namespace VPC_AuthService_API.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface IAuthApi : IApiAccessor
    {
        /// <summary>
        /// Returns groups for a single user.
        /// </summary>
        /// <exception cref="VPC.Service.Utility.ApiException">Thrown when fails to make API call</exception>
        /// <param name="realm"></param>
        /// <param name="prefix"> (optional)</param>
        /// <returns>UserGroups</returns>
        UserGroups AuthGroupsGet(string realm, string prefix = null);

        /// <summary>
        /// Returns groups for a single user.
        /// </summary>
        /// <exception cref="VPC.Service.Utility.ApiException">Thrown when fails to make API call</exception>
        /// <param name="realm"></param>
        /// <param name="prefix"> (optional)</param>
        /// <returns>ApiResponse of UserGroups</returns>
        ApiResponse<UserGroups> AuthGroupsGetWithHttpInfo(string realm, string prefix = null);

        /// <summary>
        /// Returns all users in a group.
        /// </summary>
        /// <exception cref="VPC.Service.Utility.ApiException">Thrown when fails to make API call</exception>
        /// <param name="id"></param>
        /// <param name="realm"></param>
        /// <returns>GroupMembers</returns>
        GroupMembers AuthGroupsMembers(string id, string realm);

        /// <summary>
        /// Returns all users in a group.
        /// </summary>
        /// <exception cref="VPC.Service.Utility.ApiException">Thrown when fails to make API call</exception>
        /// <param name="id"></param>
        /// <param name="realm"></param>
        /// <returns>ApiResponse of GroupMembers</returns>
        ApiResponse<GroupMembers> AuthGroupsMembersWithHttpInfo(string id, string realm);

        /// <summary>
        /// Creates a user object, gets a refresh token, and gets a jwt token
        /// </summary>
        /// <exception cref="VPC.Service.Utility.ApiException">Thrown when fails to make API call</exception>
        /// <param name="_client">client id for authorization</param>
        /// <param name="username">username</param>
        /// <param name="password">password</param>
        /// <param name="passwordold"> (optional)</param>
        /// <returns>Auth</returns>
        Auth AuthLoginPost(string _client, string username, string password, string passwordold = null);

        /// <summary>
        /// Creates a user object, gets a refresh token, and gets a jwt token
        /// </summary>
        /// <exception cref="VPC.Service.Utility.ApiException">Thrown when fails to make API call</exception>
        /// <param name="_client">client id for authorization</param>
        /// <param name="username">username</param>
        /// <param name="password">password</param>
        /// <param name="passwordold"> (optional)</param>
        /// <returns>ApiResponse of Auth</returns>
        ApiResponse<Auth> AuthLoginPostWithHttpInfo(string _client, string username, string password, string passwordold = null);

        /// <summary>
        /// Remove the refresh token from the database ending the session. After the jwt token times out, the user key will no longer be valid.
        /// </summary>
        /// <exception cref="VPC.Service.Utility.ApiException">Thrown when fails to make API call</exception>
        /// <param name="refreshToken"/>
        /// <returns></returns>
        void AuthLogoutPost(string refreshToken);

        /// <summary>
        /// Remove the refresh token from the database ending the session. After the jwt token times out, the user key will no longer be valid.
        /// </summary>
        /// <exception cref="VPC.Service.Utility.ApiException">Thrown when fails to make API call</exception>
        /// <param name="refreshToken"/>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<Object> AuthLogoutPostWithHttpInfo(string refreshToken);

        /// <summary>
        /// Reset the user&#39;s password as an administrator and update legacy values.
        /// </summary>
        /// <exception cref="VPC.Service.Utility.ApiException">Thrown when fails to make API call</exception>
        /// <param name="id">The user&#39;s id in keycloak</param>
        /// <param name="_client">The client id for authorization</param>
        /// <param name="username">Administrator&#39;s username</param>
        /// <param name="password">The user&#39;s new password</param>
        /// <param name="passwordold"> (optional)</param>
        /// <returns>Auth</returns>
        Auth AuthPasswordResetPost(string id, string _client, string username, string password, string passwordold = null);

        /// <summary>
        /// Reset the user&#39;s password as an administrator and update legacy values.
        /// </summary>
        /// <exception cref="VPC.Service.Utility.ApiException">Thrown when fails to make API call</exception>
        /// <param name="id">The user&#39;s id in keycloak</param>
        /// <param name="_client">The client id for authorization</param>
        /// <param name="username">Administrator&#39;s username</param>
        /// <param name="password">The user&#39;s new password</param>
        /// <param name="passwordold"> (optional)</param>
        /// <returns>ApiResponse of Auth</returns>
        ApiResponse<Auth> AuthPasswordResetPostWithHttpInfo(string id, string _client, string username, string password, string passwordold = null);

        /// <summary>
        /// Verify that the refresh token has not been revoked, get a new refresh token and return a jwt token.
        /// </summary>
        /// <exception cref="VPC.Service.Utility.ApiException">Thrown when fails to make API call</exception>
        /// <param name="realm"></param>
        /// <param name="token"/>
        /// <returns>Auth</returns>
        Auth AuthRefreshPost(string realm, string token);

        /// <summary>
        /// Verify that the refresh token has not been revoked, get a new refresh token and return a jwt token.
        /// </summary>
        /// <exception cref="VPC.Service.Utility.ApiException">Thrown when fails to make API call</exception>
        /// <param name="realm"></param>
        /// <param name="token"/>
        /// <returns>ApiResponse of Auth</returns>
        ApiResponse<Auth> AuthRefreshPostWithHttpInfo(string realm, string token);

        /// <summary>
        /// Gets the role of the user verified by the client ID and user key.
        /// </summary>
        /// <exception cref="VPC.Service.Utility.ApiException">Thrown when fails to make API call</exception>
        /// <param name="_client">The client ID for authorization</param>
        /// <param name="clientAuth"> (optional)</param>
        /// <param name="clientApp"> (optional)</param>
        /// <returns>User</returns>
        User AuthUserGet(string _client, string clientAuth = null, string clientApp = null);

        /// <summary>
        /// Gets the role of the user verified by the client ID and user key.
        /// </summary>
        /// <exception cref="VPC.Service.Utility.ApiException">Thrown when fails to make API call</exception>
        /// <param name="_client">The client ID for authorization</param>
        /// <param name="clientAuth"> (optional)</param>
        /// <param name="clientApp"> (optional)</param>
        /// <returns>ApiResponse of User</returns>
        ApiResponse<User> AuthUserGetWithHttpInfo(string _client, string clientAuth = null, string clientApp = null);

        /// <summary>
        /// Returns groups for a user by id.
        /// </summary>
        /// <exception cref="VPC.Service.Utility.ApiException">Thrown when fails to make API call</exception>
        /// <param name="id"/>
        /// <param name="realm"></param>
        /// <param name="prefix"> (optional)</param>
        /// <returns>UserGroups</returns>
        UserGroups AuthUserGroups(string id, string realm, string prefix = null);

        /// <summary>
        /// Returns groups for a user by id.
        /// </summary>
        /// <exception cref="VPC.Service.Utility.ApiException">Thrown when fails to make API call</exception>
        /// <param name="id"/>
        /// <param name="realm"></param>
        /// <param name="prefix"> (optional)</param>
        /// <returns>ApiResponse of UserGroups</returns>
        ApiResponse<UserGroups> AuthUserGroupsWithHttpInfo(string id, string realm, string prefix = null);

        /// <summary>
        /// Service health check.
        /// </summary>
        /// <exception cref="VPC.Service.Utility.ApiException">Thrown when fails to make API call</exception>
        /// <returns></returns>
        void ServiceHealth();

        /// <summary>
        /// Service health check.
        /// </summary>
        /// <exception cref="VPC.Service.Utility.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<Object> ServiceHealthWithHttpInfo();
    }
}
