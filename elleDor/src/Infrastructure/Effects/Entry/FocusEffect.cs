/*
 * Routes to the platform effect registered under this resolution id.
 */
using Xamarin.Forms;

namespace Infrastructure.Effects.Entry
{
    public class FocusEffect : RoutingEffect
    {
        public FocusEffect() : base("Infrastructure.Effects.Entry.FocusEffect")
        {

        }
    }
}
