using System.Collections.Generic;
using VPC_Service_API.Client;
using VPC_Service_API.Model;

namespace VPC_Service_API.Api
{
    /// <summary>
    /// Each operation is declared twice: the plain form returns only the deserialized body, while
    /// the WithHttpInfo form returns an ApiResponse wrapper around the same result. Both forms
    /// share the Configuration and ExceptionFactory inherited from IApiAccessor, so a change to one
    /// member of a pair should be mirrored in the other to keep the two forms consistent. The
    /// bundle ID is passed as a string even though it is described as numeric, so no numeric
    /// validation happens at this boundary. Both AssetBundleGet and AssetBundlePost accept null
    /// arguments: a null ID asks for every bundle, and a null bundle simply sends no metadata.
    /// </summary>
    public interface IAssetBundleApi : IApiAccessor
    {        
        /// <summary>
        /// Asset bundle management: delete asset bundle
        /// </summary>
        /// <exception cref="VPC_Service_API.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="bundleId">numeric ID of the asset bundle to delete</param>
        /// <returns>string</returns>
        string AssetBundleDelete (string bundleId);
  
        /// <summary>
        /// Asset bundle management: delete asset bundle
        /// </summary>
        /// <exception cref="VPC_Service_API.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="bundleId">numeric ID of the asset bundle to delete</param>
        /// <returns>ApiResponse of string</returns>
        ApiResponse< string > AssetBundleDeleteWithHttpInfo (string bundleId);
        /// <summary>
        /// Asset bundle management: query asset bundles
        /// </summary>
        /// <exception cref="VPC_Service_API.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="bundleId">optional ID: when supplied, we will get information about one asset bundle (optional)</param>
        /// <returns>List&lt;AssetBundle&gt;</returns>
        List<AssetBundle> AssetBundleGet (string bundleId = null);
  
        /// <summary>
        /// Asset bundle management: query asset bundles
        /// </summary>
        /// <exception cref="VPC_Service_API.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="bundleId">optional ID: when supplied, we will get information about one asset bundle (optional)</param>
        /// <returns>ApiResponse of List&lt;AssetBundle&gt;</returns>
        ApiResponse< List<AssetBundle> > AssetBundleGetWithHttpInfo (string bundleId = null);
        /// <summary>
        /// Asset bundle management: post asset bundle
        /// </summary>
        /// <exception cref="VPC_Service_API.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="assetBundle">meta data of the asset bundle, with one file attachment (optional)</param>
        /// <returns>string</returns>
        string AssetBundlePost (AssetBundle assetBundle = null);
  
        /// <summary>
        /// Asset bundle management: post asset bundle
        /// </summary>
        /// <exception cref="VPC_Service_API.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="assetBundle">meta data of the asset bundle, with one file attachment (optional)</param>
        /// <returns>ApiResponse of string</returns>
        ApiResponse< string > AssetBundlePostWithHttpInfo (AssetBundle assetBundle = null);
        
    }
}
