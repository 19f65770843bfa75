/*
 * Defines a master-detail page whose constructor sets no master, detail or other state.
 */
using Xamarin.Forms;

namespace PELLATRA.Views
{
    public class RootPage : MasterDetailPage
    {
        public RootPage()
        {

        }
    }
}
