/*
 * Converts messages for HTTP transport; encoding also takes a session id, but decoding takes only
 * the message.
 */
using UnityEngine;
namespace SmartFoxClientAPI.Http
{
    internal interface IHttpProtocolCodec
    {
        string Encode(string sessionId, string message);
        string Decode(string message);
    }
}
