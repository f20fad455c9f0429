using BusinessRepository.IServices.Otp;
using System.Collections.Concurrent;
using System.Security.Cryptography;

namespace BusinessRepository.Services.Otp
{
    public class OTPService : IOTPService
    {
        // One passcode a user, kept in memory; a new one replaces the old.
        private readonly ConcurrentDictionary<int, string> _otps = new ConcurrentDictionary<int, string>();

        public Task<string> GenerateOTPAsync(int userId)
        {
            var otp = RandomNumberGenerator.GetInt32(0, 1000000).ToString("D6");
            _otps[userId] = otp;
            return Task.FromResult(otp);
        }

        /// <summary>
        /// A passcode that passes is removed, so it can't be used twice.
        /// </summary>
        public Task<bool> ValidateOTPAsync(int userId, string otp)
        {
            return Task.FromResult(_otps.TryRemove(new KeyValuePair<int, string>(userId, otp)));
        }
    }
}
