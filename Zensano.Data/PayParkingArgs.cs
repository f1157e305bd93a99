/*
 * Carries only the total decimal amount for a parking payment.
 */
namespace Zensano.Data
{
    public class PayParkingArgs
    {
        public decimal TotalAmount { get; set; }
    }
}
