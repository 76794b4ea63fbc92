/*
 * Holds a session record whose date alone goes into JSON, because members are serialized only when
 * opted in.
 */
using System;

using Newtonsoft.Json;

namespace PlayFab
{
    [JsonObject( MemberSerialization.OptIn )]
    public class Session
    {
        [JsonProperty]
        public DateTime date;

        public Session(DateTime date)
        {
            this.date = date;
        }
    }
}
