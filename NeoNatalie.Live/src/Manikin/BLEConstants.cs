using System;

namespace NeoNatalie.Live.Manikin
{
    public class BLEConstants
    {
        private const string CharacteristicSuffix = "-0000-1000-8000-00805F9B34FB";
        private const string LGHCharacteristicSuffix = "-bf01-11e7-abc4-cec278b6b50a";
        private static readonly Version VersionWhenBleUuidSuffixChangedAndAuthenticationWasRequired = new Version(0, 3, 2, 3);

        public static readonly Version FirstVersionWithTimeoutStatus = new Version(1, 1, 0, 2);
        public static readonly Version FirstVersionWithPatientCaseSelection = new Version(1, 1, 0, 3);

        public Guid NeoNataliePlusService { get; }
        public Guid VentilationPressureCharacteristic { get; }
        public Guid EventsCharacteristic { get; }
        public Guid VentilationVolumeCharacteristic { get; }
        public Guid CommandsCharacteristic { get; }
        public Guid LungComplianceCharacteristic { get; }
        public Guid HeartRateCharacteristic { get; }
        public bool RequiresAuthentication { get; }
        public BLEConstants(Version firmwareVersion)
        {
            var requiresLGHAuth = firmwareVersion >= VersionWhenBleUuidSuffixChangedAndAuthenticationWasRequired;
            RequiresAuthentication = requiresLGHAuth;
            // Authentication and the UUID suffix are chosen together, so a caller cannot get the
            // newer UUIDs without also getting RequiresAuthentication true.
            var suffix = requiresLGHAuth ? LGHCharacteristicSuffix : CharacteristicSuffix;

            // Each UUID is an eight-hex-digit prefix plus the shared suffix, which together form
            // the 36-character GUID text the Guid constructor parses.
            NeoNataliePlusService = new Guid("00002050" + suffix);
            VentilationPressureCharacteristic = new Guid("00002002" + suffix);
            EventsCharacteristic = new Guid("00002003" + suffix);
            VentilationVolumeCharacteristic = new Guid("00002005" + suffix);
            CommandsCharacteristic = new Guid("00002004" + suffix);
            LungComplianceCharacteristic = new Guid("00002010" + suffix);
            HeartRateCharacteristic = new Guid("00002011" + suffix);
        }
 
        public static class Communication
        {
            public enum ManikinCommand
            {
                GetSessionResultPartOne = 1,
                GetSessionResultPartTwo = 2,
                EndCrying = 3,
                EndSession = 4,
                CloseAirway = 5,
                OpenAirway = 6,
                GetAirwayStatus = 7,
                VentilationEffectToggle = 8,
                SelectPatientCase = 9
            }

            public enum VentilationEffectCommand
            {
                Disable = 1,
                Enable = 2
            }

            public enum ManikinResponse
            {
                SessionStart = 1,
                SessionStop = 2,
                FirstSessionResult = 3,
                SecondSessionResult = 4,
                HeartRate = 5,
                AirwayStatus = 6
            }

            /// <summary>
            /// Patient cases are numbered from zero, unlike the command and response codes above,
            /// which start at one.
            /// </summary>
            public enum ManikinPatientCase
            {
                Case1 = 0,
                Case2 = 1,
                Case3 = 2,
                Case4 = 3
            }
        }
    }
}
