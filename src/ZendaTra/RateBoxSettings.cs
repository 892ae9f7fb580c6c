/*
 * Holds one option, whether to use iOS review, off by default.
 */
namespace ZendaTra
{
    public class RateBoxSettings
    {
        public bool UseIOSReview { get; set; }

        public RateBoxSettings()
        {
            UseIOSReview = false;
        }
    }
}
