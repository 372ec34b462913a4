// Stands in for the server connector library's helpers (DavinciConnector.Utils): time stamps,
// error checks and the JSON settings the connector uses.
using System;
using Newtonsoft.Json;

namespace DavinciConnector
{
    public static partial class Utils
    {
        /// <summary>
        /// JSON settings for bodies, answers and persisted values. Lists and objects that a
        /// constructor already filled are replaced, not appended to.
        /// </summary>
        public static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            NullValueHandling = NullValueHandling.Include
        };

        /// <summary>
        /// Seconds since 1970-01-01 UTC.
        /// </summary>
        public static long GetEpochTimestamp()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        /// <summary>
        /// True when the error is the server's refusal with exactly this message.
        /// </summary>
        public static bool IsServerError(Error error, string serverMessage)
        {
            ServerError serverError = error as ServerError;
            return serverError != null && serverError.ServerMessage == serverMessage;
        }

        /// <summary>
        /// A unix time in seconds as local time.
        /// </summary>
        public static DateTime ToDateTimeFromUnix(this long unixSeconds)
        {
            return DateTimeOffset.FromUnixTimeSeconds(unixSeconds).LocalDateTime;
        }

        public static long ToUnixTimestamp(this DateTime dateTime)
        {
            return new DateTimeOffset(dateTime.ToUniversalTime()).ToUnixTimeSeconds();
        }
    }
}
