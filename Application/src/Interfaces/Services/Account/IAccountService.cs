using Application.Requests.Identity;
using Shared.Wrapper;
using System.Threading.Tasks;

namespace Application.Interfaces.Services.Account
{
    public interface IAccountService
    {
        Task<IResult> UpdateProfileAsync(UpdateProfileRequest model, string userId);
        Task<IResult> ChangePasswordAsync(ChangePasswordRequest model, string userId);
        Task<IResult<string>> GetProfilePictureAsync(string userId);
    }
}
