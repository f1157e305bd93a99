/*
 * Whether an app update exists, plus the title, text and link to show for it.
 */
namespace Zensano.Data.Dto.Update
{
    public class UpdateDetails
    {
        public bool HasUpdate { get; set; }

        public string MessageContent { get; set; }

        public string MessageTitle { get; set; }

        public string UpdateLink { get; set; }
    }
}
