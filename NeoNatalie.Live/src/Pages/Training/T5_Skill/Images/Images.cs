/*
 * Loads four pictures embedded in the assembly once, on first use of the class, and exposes them
 * as read-only static properties that the static constructor fills.
 */
using Xamarin.Forms;

namespace NeoNatalie.Live.Pages.Training.T5_Skill.Images
{
	public static class Images
	{
		static Images()
		{
			var nameSpace = typeof(Images).Namespace;

			SkillTrainingDifficultLungs = GetImageSource(nameSpace, "SkillTrainingDifficultLungs");
			SkillTrainingLowHeartRate = GetImageSource(nameSpace, "SkillTrainingLowHeartRate");
			SkillTrainingLowHeartRateDifficultLungs = GetImageSource(nameSpace, "SkillTrainingLowHeartRateDifficultLungs");
			SkillTrainingNormal = GetImageSource(nameSpace, "SkillTrainingNormal");
		}

		private static ImageSource GetImageSource(string nameSpace, string imageName)
		{
			// The resource name is the namespace, the image name and ".png", e.g.
			// NeoNatalie.Live.Pages.Training.T5_Skill.Images.SkillTrainingNormal.png, so each file
			// must be embedded under exactly that name.
			return ImageSource.FromResource($"{nameSpace}.{imageName}.png");
		}

		public static ImageSource SkillTrainingDifficultLungs { get; }
		public static ImageSource SkillTrainingLowHeartRate { get; }
		public static ImageSource SkillTrainingLowHeartRateDifficultLungs { get; }
		public static ImageSource SkillTrainingNormal { get; }
	}
}
