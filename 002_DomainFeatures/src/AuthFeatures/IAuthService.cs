/*
 * Authentication contract. Login and token refresh both return a LoginResponseModel wrapped in a
 * Result, while logout returns a Result of bool.
 */
using System.Threading.Tasks;
using Shared;

namespace Domain.Features.AuthFeatures;

public interface IAuthService
{
    Task<Result<LoginResponseModel>> LoginAsync(LoginRequestModel request);

    Task<Result<LoginResponseModel>> RefreshAsync(RefreshTokenRequestModel request);

    Task<Result<bool>> LogoutAsync(LogoutRequestModel request);
}
