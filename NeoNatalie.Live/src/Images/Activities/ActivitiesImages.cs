/*
 * Loads a fixed set of embedded PNG images once, in the static constructor, and maps each
 * ActionType value to one of them. The runtime runs the static constructor before the first member
 * access, so every property is set before GetImageSourceFromActionType reads it. Resource names
 * are built from this class's namespace plus a file stem. Only Breathing is public; the rest are
 * reached through the lookup.
 */
using NewbornTraining.Common.Models.Enums;
using Xamarin.Forms;

namespace NeoNatalie.Live.Images.Activities
{
	public static class ActivitiesImages
	{
		static ActivitiesImages()
		{
			// Every resource name starts with this namespace, so moving the class to another
			// namespace changes all the names looked up.
			var nameSpace = typeof(ActivitiesImages).Namespace;
			
		    CheckHeartRate = GetImageSource(nameSpace, "check_hr");
		    ClampCord = GetImageSource(nameSpace, "clamp_cord");
		    // The "crying" file backs the Breathing property, which is public and also returned
		    // for ActionType.Breathing.
		    Breathing = GetImageSource(nameSpace, "crying");
		    DryStimulate = GetImageSource(nameSpace, "dry_stimulate");
		    ImproveVentilation = GetImageSource(nameSpace, "improve_ventilation");
		    Other = GetImageSource(nameSpace, "other");
		    SkinToSkin = GetImageSource(nameSpace, "skin_to_skin");
		    Suction = GetImageSource(nameSpace, "suction");
		    Ventilation = GetImageSource(nameSpace, "ventilate");
            
		    AlternativeAirway = GetImageSource(nameSpace, "alternative_airway");
		    CallForHelp = GetImageSource(nameSpace, "call_for_help");
		    CheckAirway = GetImageSource(nameSpace, "check_airway");
		    IncreasePressure = GetImageSource(nameSpace, "increase_pressure");
		    OpenMouth = GetImageSource(nameSpace, "open_mouth");
		    RepositionHead = GetImageSource(nameSpace, "reposition_head");
		    
		}

		public static ImageSource GetImageSourceFromActionType(ActionType actionType)
		{
			// Each case returns the cached instance, so repeated calls for the same action share
			// one ImageSource object.
			switch (actionType)
			{
				case ActionType.CheckHeartRate:
					return CheckHeartRate;
				case ActionType.ClampCord:
					return ClampCord;
				case ActionType.Breathing:
					return Breathing;
				case ActionType.DryStimulate:
					return DryStimulate;
				case ActionType.ImproveVentilation:
					return ImproveVentilation;
				case ActionType.Other:
					return Other;
				case ActionType.SkinToSkin:
					return SkinToSkin;
				case ActionType.Suction:
					return Suction;
				case ActionType.Ventilation:
					return Ventilation;
				case ActionType.CheckAirway:
					return CheckAirway;
				case ActionType.CallForHelp:
					return CallForHelp;
				case ActionType.AlternativeAirway:
					return AlternativeAirway;
				case ActionType.IncreasePressure:
					return IncreasePressure;
				// OpenTheMouth and its OpenMouth picture differ in name, so match by case, not by
				// name.
				case ActionType.OpenTheMouth:
					return OpenMouth;
				case ActionType.RepositionHead:
					return RepositionHead;
				// Any ActionType not listed above gives null, so callers need to cope with a
				// missing image.
				default:
					return null;
				
			}
		}

		private static ImageSource GetImageSource(string nameSpace, string imageName)
		{
			// For example, "check_hr" becomes "NeoNatalie.Live.Images.Activities.check_hr.png".
			return ImageSource.FromResource($"{nameSpace}.{imageName}.png");
		}

		/// <summary>
		/// Getter-only static properties can be assigned only in the static constructor, which
		/// fixes the whole set after type initialisation.
		/// </summary>
		private static ImageSource CheckHeartRate { get; }

		private static ImageSource ClampCord { get; }

		public static ImageSource Breathing { get; }

		private static ImageSource DryStimulate { get; }

		private static ImageSource ImproveVentilation { get; }

		private static ImageSource Other { get; }

		private static ImageSource SkinToSkin { get; }

		private static ImageSource Suction { get; }

		private static ImageSource Ventilation { get; }
		
		private static ImageSource AlternativeAirway { get; }
		
		private static ImageSource CallForHelp { get; }
		
		private static ImageSource CheckAirway { get; }
		
		private static ImageSource IncreasePressure { get; }
		
		private static ImageSource OpenMouth { get; }
		
		private static ImageSource RepositionHead { get; }
	}
}
