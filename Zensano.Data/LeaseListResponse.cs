/*
 * Closes BaseResponse over Lease for lease list results.
 */
namespace Zensano.Data
{
    public class LeaseListResponse: BaseResponse<Lease>
    {
    }
}
