/*
 * Loads the three PNG images used by the scenario page as embedded resources. The static
 * constructor loads them once, before first use, and builds each resource name from this class's
 * namespace and the image name.
 */
using Xamarin.Forms;
using System.Reflection;

namespace NeoNatalie.Live.Pages.Training.T5_Scenario.Images
{
   public static class Images
   {
      public static ImageSource ScenarioRoles { get; }
      public static ImageSource HeadTilt { get; }

      public static ImageSource HeadTiltMissing { get; }

      static Images()
      {
         var nameSpace = typeof(Images).Namespace;
         ScenarioRoles = GetImageSource(nameSpace, "ScenarioRoles");
         HeadTilt = GetImageSource(nameSpace, "HeadTilt");
         HeadTiltMissing = GetImageSource(nameSpace, "HeadTiltMissing");
      }

      /// <summary>
      /// For example, the name "HeadTilt" becomes the resource "&lt;namespace&gt;.HeadTilt.png".
      /// </summary>
      private static ImageSource GetImageSource(string nameSpace, string imageName) =>
         ImageSource.FromResource($"{nameSpace}.{imageName}.png", (Assembly)null);
   }
}
