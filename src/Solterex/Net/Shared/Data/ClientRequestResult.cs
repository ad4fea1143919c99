/*
 * Carries the outcome of one server call: a payload of type T, a success flag and a message. The
 * parameterless constructor lets serializers create it empty.
 */
using System;

namespace Solterex.Net.Shared.Data
{
    [Serializable]
    public class ClientRequestResult<T>
    {
        public T Data { get; set; }
        public bool Success { get; set; }
        public string Message { get; set; }

        public ClientRequestResult(T data, bool success, string message)
        {
            this.Data = data;
            this.Success = success;
            this.Message = message;
        }

        public ClientRequestResult(){}
    }
}
