using PrineFen.Foundation;

namespace BelriTra
{
    public interface IServerRequest : IAsyncOperation
    {
        /// <summary>
        /// True when the request failed to reach the server, as opposed to the server refusing it.
        /// </summary>
        bool IsTransportError { get; }
    }
    public interface IServerRequest<T> : IServerRequest, IAsyncOperation<T>
    {
    }
}
