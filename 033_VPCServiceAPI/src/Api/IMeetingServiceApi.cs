using System;
using System.Collections.Generic;
using System.Linq;
using VPC_Service_API.Client;
using VPC_Service_API.Model;

namespace VPC_Service_API.Api
{
    public interface IMeetingServiceApi : IApiAccessor
    {        
        /// <summary>
        /// Add asset to large meeting
        /// </summary>
        /// <remarks>
        /// If the asset is a presentation, then it will be normally be uploaded by the user to the bundler server and converted to a PDF and a set of .png or .jpg images. This API allows to add the asset so that it can be shared with the meeting (VPCMeeting.SendLargeFileClientToClient)
        /// </remarks>
        /// <exception cref="VPC_Service_API.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="meetingId">Identifier for the meeting</param>
        /// <param name="asset">Asset info (optional)</param>
        /// <returns>Asset</returns>
        Asset AssetAdd (string meetingId, Asset asset = null);
  
        /// <summary>
        /// Add asset to large meeting
        /// </summary>
        /// <remarks>
        /// If the asset is a presentation, then it will be normally be uploaded by the user to the bundler server and converted to a PDF and a set of .png or .jpg images. This API allows to add the asset so that it can be shared with the meeting (VPCMeeting.SendLargeFileClientToClient)
        /// </remarks>
        /// <exception cref="VPC_Service_API.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="meetingId">Identifier for the meeting</param>
        /// <param name="asset">Asset info (optional)</param>
        /// <returns>ApiResponse of Asset</returns>
        ApiResponse< Asset > AssetAddWithHttpInfo (string meetingId, Asset asset = null);
        /// <summary>
        /// Delete asset from large meeting
        /// </summary>
        /// <exception cref="VPC_Service_API.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="meetingId">Identifier for the meeting</param>
        /// <param name="assetId">asset has been previously added to meeting with asset_post or can be a presentation as usually first slide has asset id 0 (can be negative too)</param>
        void AssetDelete (string meetingId, int assetId);
  
        /// <summary>
        /// Delete asset from large meeting
        /// </summary>
        /// <exception cref="VPC_Service_API.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="meetingId">Identifier for the meeting</param>
        /// <param name="assetId">asset has been previously added to meeting with asset_post or can be a presentation as usually first slide has asset id 0 (can be negative too)</param>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse< Object > AssetDeleteWithHttpInfo (string meetingId, int assetId);
        /// <summary>
        /// Delete entry in the ban list
        /// </summary>
        /// <exception cref="VPC_Service_API.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>int</returns>
        int BanlistDelete (int banlistId);
  
        /// <summary>
        /// Delete entry in the ban list
        /// </summary>
        /// <exception cref="VPC_Service_API.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of int</returns>
        ApiResponse< int > BanlistDeleteWithHttpInfo (int banlistId);
        /// <summary>
        /// Retrieve complete ban list
        /// </summary>
        /// <exception cref="VPC_Service_API.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>List&lt;BanlistEntry&gt;</returns>
        List<BanlistEntry> BanlistGet ();
  
        /// <summary>
        /// Retrieve complete ban list
        /// </summary>
        /// <exception cref="VPC_Service_API.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of List&lt;BanlistEntry&gt;</returns>
        ApiResponse< List<BanlistEntry> > BanlistGetWithHttpInfo ();
        /// <summary>
        /// Create entry in the ban list
        /// </summary>
        /// <exception cref="VPC_Service_API.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="banlistEntry">Optional meeting id and/or description (optional)</param>
        /// <returns>int</returns>
        int BanlistPost (BanlistEntry banlistEntry = null);
  
        /// <summary>
        /// Create entry in the ban list
        /// </summary>
        /// <exception cref="VPC_Service_API.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="banlistEntry">Optional meeting id and/or description (optional)</param>
        /// <returns>ApiResponse of int</returns>
        ApiResponse< int > BanlistPostWithHttpInfo (BanlistEntry banlistEntry = null);
        /// <summary>
        /// Command a meeting to do something
        /// </summary>
        /// <exception cref="VPC_Service_API.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="meetingId">Identifier for the meeting</param>
        /// <param name="meetingCommand">The contents of the POST (optional)</param>
        /// <returns>MeetingCommandResponse</returns>
        MeetingCommandResponse MeetingCommand (string meetingId, MeetingCommand meetingCommand = null);
  
        /// <summary>
        /// Command a meeting to do something
        /// </summary>
        /// <exception cref="VPC_Service_API.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="meetingId">Identifier for the meeting</param>
        /// <param name="meetingCommand">The contents of the POST (optional)</param>
        /// <returns>ApiResponse of MeetingCommandResponse</returns>
        ApiResponse< MeetingCommandResponse > MeetingCommandWithHttpInfo (string meetingId, MeetingCommand meetingCommand = null);
        /// <summary>
        /// Get information about a meeting
        /// </summary>
        /// <exception cref="VPC_Service_API.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="meetingId">Identifier for the meeting</param>
        /// <returns>MeetingInfo</returns>
        MeetingInfo MeetingInfo (string meetingId);
  
        /// <summary>
        /// Get information about a meeting
        /// </summary>
        /// <exception cref="VPC_Service_API.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="meetingId">Identifier for the meeting</param>
        /// <returns>ApiResponse of MeetingInfo</returns>
        ApiResponse< MeetingInfo > MeetingInfoWithHttpInfo (string meetingId);
        /// <summary>
        /// Send information to modify or migrate a meeting
        /// </summary>
        /// <exception cref="VPC_Service_API.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="meetingId">Identifier for the meeting</param>
        /// <param name="meetingInfo">Meeting info</param>
        void MeetingInfoUpdate (string meetingId, MeetingInfo meetingInfo);
  
        /// <summary>
        /// Send information to modify or migrate a meeting
        /// </summary>
        /// <exception cref="VPC_Service_API.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="meetingId">Identifier for the meeting</param>
        /// <param name="meetingInfo">Meeting info</param>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse< Object > MeetingInfoUpdateWithHttpInfo (string meetingId, MeetingInfo meetingInfo);
        /// <summary>
        /// Get logfile messages from VPC Service
        /// </summary>
        /// <exception cref="VPC_Service_API.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="meetingId">Identifier for the meeting</param>
        /// <param name="count">count can be used to restrict number of historical messages returned (optional)</param>
        /// <returns>string</returns>
        string MeetingLogfile (string meetingId, int? count = null);
  
        /// <summary>
        /// Get logfile messages from VPC Service
        /// </summary>
        /// <exception cref="VPC_Service_API.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="meetingId">Identifier for the meeting</param>
        /// <param name="count">count can be used to restrict number of historical messages returned (optional)</param>
        /// <returns>ApiResponse of string</returns>
        ApiResponse< string > MeetingLogfileWithHttpInfo (string meetingId, int? count = null);
        /// <summary>
        /// Return success (200) or failure (503) depending on whether the meeting is currently active
        /// </summary>
        /// <exception cref="VPC_Service_API.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="meetingId">Identifier for the meeting</param>
        void MeetingStatus (string meetingId);
  
        /// <summary>
        /// Return success (200) or failure (503) depending on whether the meeting is currently active
        /// </summary>
        /// <exception cref="VPC_Service_API.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="meetingId">Identifier for the meeting</param>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse< Object > MeetingStatusWithHttpInfo (string meetingId);
        /// <summary>
        /// Return information about the large meeting server (if any) that can load-balance a large meeting
        /// </summary>
        /// <remarks>
        /// Return information about the large meeting server (if any) that can load-balance a large meeting
        /// </remarks>
        /// <exception cref="VPC_Service_API.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="meetingId">meeting ID or any alias, made available so that future rules may return different ports depending on the meeting in the future</param>
        /// <param name="userId">mod_[username] for a moderator, [username] for a regular participant</param>
        /// <param name="password">moderator or meeting password, whichever is appropriate to the selected userId</param>
        /// <returns>MirrorServerInfo</returns>
        MirrorServerInfo MirrorServerInfo (string meetingId, string userId, string password);
  
        /// <summary>
        /// Return information about the large meeting server (if any) that can load-balance a large meeting
        /// </summary>
        /// <remarks>
        /// Return information about the large meeting server (if any) that can load-balance a large meeting
        /// </remarks>
        /// <exception cref="VPC_Service_API.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="meetingId">meeting ID or any alias, made available so that future rules may return different ports depending on the meeting in the future</param>
        /// <param name="userId">mod_[username] for a moderator, [username] for a regular participant</param>
        /// <param name="password">moderator or meeting password, whichever is appropriate to the selected userId</param>
        /// <returns>ApiResponse of MirrorServerInfo</returns>
        ApiResponse< MirrorServerInfo > MirrorServerInfoWithHttpInfo (string meetingId, string userId, string password);
        /// <summary>
        /// S3 API access to get a temporary set of keys for uploading to Amazon S3
        /// </summary>
        /// <remarks>
        /// This API provides temporary keys sufficient to upload one image (asset_id_0000) and for one hour. If this is awkward, we could extend to an entire presentation.
        /// </remarks>
        /// <exception cref="VPC_Service_API.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>S3TempAccessKey</returns>
        S3TempAccessKey S3TempAccessKey ();
  
        /// <summary>
        /// S3 API access to get a temporary set of keys for uploading to Amazon S3
        /// </summary>
        /// <remarks>
        /// This API provides temporary keys sufficient to upload one image (asset_id_0000) and for one hour. If this is awkward, we could extend to an entire presentation.
        /// </remarks>
        /// <exception cref="VPC_Service_API.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of S3TempAccessKey</returns>
        ApiResponse< S3TempAccessKey > S3TempAccessKeyWithHttpInfo ();
        /// <summary>
        /// Get logfile messages from VPC Service
        /// </summary>
        /// <exception cref="VPC_Service_API.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="count">count can be used to restrict number of historical messages returned (optional)</param>
        /// <returns>string</returns>
        string ServiceLogfile (int? count = null);
  
        /// <summary>
        /// Get logfile messages from VPC Service
        /// </summary>
        /// <exception cref="VPC_Service_API.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="count">count can be used to restrict number of historical messages returned (optional)</param>
        /// <returns>ApiResponse of string</returns>
        ApiResponse< string > ServiceLogfileWithHttpInfo (int? count = null);
        /// <summary>
        /// Get the list of meetings on the VPC Service
        /// </summary>
        /// <exception cref="VPC_Service_API.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>List&lt;MeetingInfo&gt;</returns>
        List<MeetingInfo> ServiceMeetings ();
  
        /// <summary>
        /// Get the list of meetings on the VPC Service
        /// </summary>
        /// <exception cref="VPC_Service_API.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of List&lt;MeetingInfo&gt;</returns>
        ApiResponse< List<MeetingInfo> > ServiceMeetingsWithHttpInfo ();
        /// <summary>
        /// Return success (200) if no meetings and if the service seemed to start correctly
        /// </summary>
        /// <exception cref="VPC_Service_API.Client.ApiException">Thrown when fails to make API call</exception>
        void ServiceStatus ();
  
        /// <summary>
        /// Return success (200) if no meetings and if the service seemed to start correctly
        /// </summary>
        /// <exception cref="VPC_Service_API.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse< Object > ServiceStatusWithHttpInfo ();
        /// <summary>
        /// Tell the service to update itself
        /// </summary>
        /// <remarks>
        /// This API will return quickly once the service is being updated. You can determine whether the service is running or not with `service_status` API.
        /// </remarks>
        /// <exception cref="VPC_Service_API.Client.ApiException">Thrown when fails to make API call</exception>
        void ServiceUpdate ();
  
        /// <summary>
        /// Tell the service to update itself
        /// </summary>
        /// <remarks>
        /// This API will return quickly once the service is being updated. You can determine whether the service is running or not with `service_status` API.
        /// </remarks>
        /// <exception cref="VPC_Service_API.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse< Object > ServiceUpdateWithHttpInfo ();
        /// <summary>
        /// Query this service for installed version
        /// </summary>
        /// <exception cref="VPC_Service_API.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Versions</returns>
        Versions ServiceVersions ();
  
        /// <summary>
        /// Query this service for installed version
        /// </summary>
        /// <exception cref="VPC_Service_API.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of Versions</returns>
        ApiResponse< Versions > ServiceVersionsWithHttpInfo ();
        
    }
}
