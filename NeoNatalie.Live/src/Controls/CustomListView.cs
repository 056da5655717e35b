/*
 * A ListView subclass that adds no members of its own.
 */
using Xamarin.Forms;

namespace NeoNatalie.Live.Controls
{
    public class CustomListView : ListView
    {
    }
}
