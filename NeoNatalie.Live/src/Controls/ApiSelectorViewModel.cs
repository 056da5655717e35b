/*
 * Lets the user choose which web API base address the app uses: a fixed production address, a
 * fixed staging address, or an editable custom one. Each of the three commands runs Select. Select
 * writes the chosen ApiType to the shared AppSettings and then copies that type's address into
 * CurrentEndpoint. The view model keeps no state of its own beyond the settings object, so every
 * property reads from and writes to it.
 */
using System;
using System.Windows.Input;
using NeoNatalie.Live.Services;
using Prism.Mvvm;
using Xamarin.Forms;

namespace NeoNatalie.Live.Controls
{
    public class ApiSelectorViewModel : BindableBase
    {
        private AppSettings _settings;
        public const string ProductionWebApi = "https://production.example/api/";
        public const string StagingWebApi = "https://staging.example/api/";
        public const string DefaultCustomWebApi = "https://192.168.10.119:44302/api/";

        public ApiSelectorViewModel(AppSettings settings)
        {
            _settings = settings;
            SelectProduction = new Command(() => Select(ApiType.Production));
            SelectStaging = new Command(() => Select(ApiType.Staging));
            SelectCustom = new Command(() => Select(ApiType.Custom));
        }

        public ICommand SelectProduction { get; }
        public ICommand SelectStaging { get; }
        public ICommand SelectCustom { get; }

        private void Select(ApiType type)
        {
            SelectedApiType = type;
            CurrentEndpoint = GetDestinationForType(type);
        }

        private ApiType SelectedApiType
        {
            get => _settings.ApiType;
            // Setting the type raises no change notification, so bindings learn of a switch only
            // through the CurrentEndpoint change that Select makes next.
            set => _settings.ApiType = value;
        }

        public string ProductionEndpoint => ProductionWebApi;
        public string StagingEndpoint => StagingWebApi;

        public string CustomEndpoint
        {
            get => _settings.CustomEndpoint;
            set
            {
                _settings.CustomEndpoint = value;
                RaisePropertyChanged();
                // An edit moves the active endpoint only while Custom is selected; with Staging
                // selected, CurrentEndpoint stays on the staging address.
                if (SelectedApiType == ApiType.Custom)
                {
                    CurrentEndpoint = value;
                }
            }
        }

        public string CurrentEndpoint
        {
            get => _settings.CurrentEndpoint;
            set
            {
                _settings.CurrentEndpoint = value;
                RaisePropertyChanged();
            }
        }

        private string GetDestinationForType(ApiType apiType)
        {
            switch (apiType)
            {
                case ApiType.Custom: return _settings.CustomEndpoint;
                case ApiType.Staging: return StagingWebApi;
                case ApiType.Production: return ProductionWebApi;
                // Any ApiType value outside the three handled cases throws.
                default: throw new ArgumentOutOfRangeException();
            }
        }
    }
}
