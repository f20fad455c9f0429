/*
 * Declares the contract for creating a one-time code for a user id and checking a given code.
 */
namespace BusinessRepository.IServices.Otp
{
    public interface IOTPService
    {
        Task<string> GenerateOTPAsync(int userId);
        Task<bool> ValidateOTPAsync(int userId, string otp);
    }
}
