/*
 * Groups HTTP header names as string constants. Request holds the names used for outgoing headers,
 * such as authorization, system type and installed app version. Response holds the names expected
 * on replies, covering a replacement authorization value, token expiry, and app version details
 * such as the update link, subject, message and value.
 */
using Zensano.Data;
using System;

namespace Zensano.Data
{
    public class Headers
    {
        public class Request
        {
            public const string AUTHORIZATION = "Authorization";
            public const string SYSTEM_TYPE = "X-Resident-App";
            public const string APP_VERSION = "X-Resident-App-Installed-Version";
        }

        public class Response
        {
            public const string SET_AUTHORIZATION = "X-Set-Authorization";
            public const string TOKEN_EXPIRATION = "X-Token-Expires";
            public const string VERSION = "X-Resident-App-Version";
            public const string VERSION_LINK = "X-Resident-App-Version-Update-Link";
            public const string VERSION_MESSAGE = "X-Resident-App-Version-Message";
            public const string VERSION_SUBJECT = "X-Resident-App-Version-Subject";
            public const string VERSION_VALUE = "X-Resident-App-Version-Value";
        }
    }
}
