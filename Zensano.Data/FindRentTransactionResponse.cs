/*
 * Closes BaseResponse over RentTransactionDto for rent transaction results.
 */
namespace Zensano.Data
{
    public class FindRentTransactionResponse: BaseResponse<RentTransactionDto>
    {
    }
}
