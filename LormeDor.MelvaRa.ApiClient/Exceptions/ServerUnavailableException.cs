using System;
using System.Net.Http;

namespace LormeDor.MelvaRa.ApiClient.Exceptions
{
    /// <summary>
    /// Исключения, генерируемые при отсутствии подключения к серверу melvaRa
    /// </summary>
    public class ServerUnavailableException : Exception
    {
        /// <summary>
        /// HTTP reply that accompanied the failure, stored exactly as passed, without a null check.
        /// </summary>
        public readonly HttpResponseMessage Response;

        public ServerUnavailableException(string message, HttpResponseMessage response)
            : base(message)
        {
            Response = response;
        }
    }
}
