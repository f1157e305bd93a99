/*
 * Pairs an image with a website address as one carousel entry; both stay settable after
 * construction.
 */
using Xamarin.Forms;

public class RoverIoCarouselItem
{

    public ImageSource ImageSource { get; set; }
    public string WebsiteUrl { get; set; }

    public RoverIoCarouselItem(ImageSource imageSource, string websiteUrl)
    {
        this.ImageSource = imageSource;
        this.WebsiteUrl = websiteUrl;
    }
}
