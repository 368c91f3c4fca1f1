/*
 * Response wrapper that carries one string payload in Data.
 */
namespace Shared.Base
{
    public class EncryptedResponseModel
    {
        public string Data {  get; set; }
    }
}
