/*
 * Holds a type tag string and an Error object as public fields, marked Serializable so serializers
 * can read and write them.
 */
using UnityEngine;
using Newtonsoft.Json;
using System;
using Mirror;
using VPC_AuthService_API.Model;
using Mirror.SimpleWeb;
using UnityEngine.Networking;
using RENDABEX.i4MEETING.Network.Utility;
using RENDABEX.i4MEETING.Globals;
using RENDABEX.i4MEETING.Network.WebError;

namespace RENDABEX.i4MEETING.MeetingInfo
{
    [Serializable]
    public class AuthExceptionJson
    {
        public string _type;
        public Error exception;
    }
}
