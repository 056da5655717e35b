using Xamarin.Forms;

namespace NeoNatalie.Live.Styles
{
    /// <summary>
    /// The app's colours in code; App.xaml holds the same ones for XAML.
    /// </summary>
    public static class NeoColors
    {
        public static readonly Color Blue = Color.FromHex("#0073B7");
        public static readonly Color Orange = Color.FromHex("#F39200");
        public static readonly Color DarkGrey = Color.FromHex("#4A4A4A");
        public static readonly Color Grey = Color.FromHex("#9B9B9B");
        public static readonly Color LGHGreen = Color.FromHex("#8DC63F");
    }
}
