namespace Shared
{
    /// <summary>
    /// The body of every API request: { "Data": &lt;payload&gt; } (BaseController.GetData reads it back).
    /// With encryption on, the payload is the encrypted JSON text of the real payload.
    /// </summary>
    public class RequestEnvelope<T>
    {
        public RequestEnvelope(T data)
        {
            Data = data;
        }

        public T Data { get; set; }
    }
}
