/*
 * Routes to the platform effect registered under this resolution id.
 */
using Xamarin.Forms;

namespace Infrastructure.Effects.Entry
{
    public class SearchEffect : RoutingEffect
    {
        public SearchEffect() : base("Infrastructure.Effects.Entry.SearchEffect")
        {

        }
    }
}
