/*
 * Routes to the platform effect registered under this resolution id.
 */
using Xamarin.Forms;

namespace Infrastructure
{
    public class TransparentBackgroundEffect : RoutingEffect
    {
        public TransparentBackgroundEffect() : base("Infrastructure.TransparentBackgroundEffect")
        {
        }
    }
}
