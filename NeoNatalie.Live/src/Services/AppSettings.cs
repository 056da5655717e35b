/*
 * Keeps app-wide settings in Xamarin.Essentials Preferences. Each property reads and writes under
 * a key equal to its own name, and returns a coded default when that key is absent. Guids are
 * stored as "D"-format strings and enums as their int values. The constructor writes the
 * production endpoint and ApiType back whenever test mode is off, so an endpoint choice only
 * outlasts a new instance while IsInTestMode is true.
 */
using NeoNatalie.Live.Controls;
using Newtonsoft.Json;
using NewbornTraining.Common.Models.Records;
using System;
using Xamarin.Essentials;

namespace NeoNatalie.Live.Services
{
    public class AppSettings
    {
        /// <summary>
        /// Runs on every construction, so outside test mode any stored CurrentEndpoint and ApiType
        /// are overwritten with the production values.
        /// </summary>
        public AppSettings()
        {
            if (!IsInTestMode)
            {
                CurrentEndpoint = "https://training-api.example/api/";
                ApiType = ApiType.Production;
            }
        }

        public bool IsFirstAppStart
        {
            get => Preferences.Get(nameof(IsFirstAppStart), true);
            set => Preferences.Set(nameof(IsFirstAppStart), value);
        }

        public Guid GuestUserId
        {
            get
            {
                // An absent key reads as an empty string, which fails to parse, so an unset guest
                // id comes back as Guid.Empty.
                if (!Guid.TryParse(Preferences.Get(nameof(GuestUserId), string.Empty), out Guid id))
                {
                    return Guid.Empty;
                }

                return id;
            }
            set => Preferences.Set(nameof(GuestUserId), value.ToString("D"));
        }

        public bool HasEverLoggedIn => Preferences.Get(nameof(HasEverLoggedIn), false);

        /// <summary>
        /// HasEverLoggedIn has no setter, so this is the only place in the code shown that sets it
        /// true, alongside storing the user as LastUserId.
        /// </summary>
        public void OnSuccessfulLogin(Guid userId)
        {
            LastUserId = userId;
            Preferences.Set(nameof(HasEverLoggedIn), true);
        }

        public Guid LastUserId
        {
            get
            {
                // An absent or unparsable value falls back to GuestUserId, which can itself be
                // Guid.Empty.
                if (!Guid.TryParse(Preferences.Get(nameof(LastUserId), string.Empty), out Guid id))
                {
                    return GuestUserId;
                }

                return id;
            }
            set => Preferences.Set(nameof(LastUserId), value.ToString("D"));
        }

        public bool IsInTestMode
        {
            get => Preferences.Get(nameof(IsInTestMode), false);
            set => Preferences.Set(nameof(IsInTestMode), value);
        }

        public bool ShowHeartRate
        {
            get => Preferences.Get(nameof(ShowHeartRate), false);
            set => Preferences.Set(nameof(ShowHeartRate), value);
        }

        public string CurrentEndpoint
        {
            get => Preferences.Get(nameof(CurrentEndpoint), "https://training-api.example/api/");
            set => Preferences.Set(nameof(CurrentEndpoint), value);
        }

        public ApiType ApiType
        {
            // Stored as the enum's int value, so renumbering ApiType members would change what
            // saved settings read back as.
            get => (ApiType)Preferences.Get(nameof(ApiType), (int)ApiType.Production);
            set => Preferences.Set(nameof(ApiType), (int)value);
        }

        public string CustomEndpoint
        {
            get => Preferences.Get(nameof(CustomEndpoint), "https://203.0.113.10:44302/api/");
            set => Preferences.Set(nameof(CustomEndpoint), value);
        }

        public DateTime SleepStart
        {
            // DateTime.MaxValue is returned while no sleep start has been stored.
            get => Preferences.Get(nameof(SleepStart), DateTime.MaxValue);
            set => Preferences.Set(nameof(SleepStart), value);
        }

        public PageTimeoutType PageTimeoutType
        {
            get => (PageTimeoutType)Preferences.Get(nameof(PageTimeoutType), (int)PageTimeoutType.Never);
            set => Preferences.Set(nameof(PageTimeoutType), (int)value);
        }

        public int DaysBeforeDeletingSession
        {
            get => Preferences.Get(nameof(DaysBeforeDeletingSession), 30);
            set => Preferences.Set(nameof(DaysBeforeDeletingSession), value);
        }

        public bool AlwaysAskForFirmwareUpdate
        {
            get => Preferences.Get(nameof(AlwaysAskForFirmwareUpdate), false);
            set => Preferences.Set(nameof(AlwaysAskForFirmwareUpdate), value);
        }
    }
}
