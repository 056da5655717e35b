/*
 * Loads five icons once, as embedded PNG resources, in the static constructor, then returns them
 * by session kind or by cloud status.
 */
using NewbornTraining.Common.Models.Enums;
using Xamarin.Forms;

namespace NeoNatalie.Live.Images.Icons
{
    public static class IconImages
    {
        static IconImages()
        {
            // Resource names start with this class's namespace, so the PNGs must be embedded under
            // that same path.
            var nameSpace = typeof(IconImages).Namespace;

            ScenarioTrainingIcon = GetImageSource(nameSpace, "ScenarioTrainingIcon");
            SkillTrainingIcon = GetImageSource(nameSpace, "SkillTrainingIcon");
            NotPostedIcon = GetImageSource(nameSpace, "NotPostedIcon");
            UpdatedLocallyIcon = GetImageSource(nameSpace, "UpdatedLocallyIcon");
            SyncedIcon = GetImageSource(nameSpace, "SyncedIcon");
        }

        public static ImageSource GetIconImageSource(bool isScenarioSession)
        {
            return isScenarioSession ? ScenarioTrainingIcon : SkillTrainingIcon;
        }

        public static ImageSource GetCloudStatusIconImageSource(CloudStatus cloudStatus)
        {
            switch (cloudStatus)
            {
                case CloudStatus.NotPosted: return NotPostedIcon;
                case CloudStatus.Synced: return SyncedIcon;
                case CloudStatus.UpdatedLocally: return UpdatedLocallyIcon;
            }

            // Any CloudStatus value not matched above, such as an integer cast to the enum, throws
            // instead of returning null.
            throw new System.ArgumentOutOfRangeException(nameof(cloudStatus), cloudStatus, null);
        }

        private static ImageSource GetImageSource(string nameSpace, string imageName)
        {
            // For example, "SyncedIcon" becomes "NeoNatalie.Live.Images.Icons.SyncedIcon.png".
            var resourceName = nameSpace + "." + imageName + ".png";

            return ImageSource.FromResource(resourceName);
        }

        /// <summary>
        /// The two training icons stay private, so callers get them only through
        /// GetIconImageSource.
        /// </summary>
        private static ImageSource ScenarioTrainingIcon { get; }
        private static ImageSource SkillTrainingIcon { get; }

        public static ImageSource NotPostedIcon { get; }
        public static ImageSource UpdatedLocallyIcon { get; }
        public static ImageSource SyncedIcon { get; }
    }
}
