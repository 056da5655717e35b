using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NeoNatalie.Live.Controls
{
    /// <summary>
    /// Custom UI element on the main Settings page that allows the user to pick
    /// the endpoint to use to talk to the website.
    /// </summary>
    /// <seealso cref="Xamarin.Forms.Grid" />
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ApiSelector : Grid
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ApiSelector"/> class.
        /// </summary>
        public ApiSelector()
        {
            // Builds the buttons and labels from XAML; their bindings resolve against the
            // BindingContext inherited from the hosting page.
            InitializeComponent();
        }
    }
}
