/*
 * Holds one recipient's key delivery details: email, instructions link, pin, QR code image link
 * and SMS number, all as strings.
 */
namespace Zensano.Data
{
    public class KeychainUserDetails
    {
        public string Email { get; set; }        
        public string InstructionsUrl { get; set; }        
        public string Pin { get; set; }        
        public string QrCodeImageUrl { get; set; }        
        public string SmsNumber { get; set; }
    }
}
