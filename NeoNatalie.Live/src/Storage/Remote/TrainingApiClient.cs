/*
 * Sends and receives JSON through one shared HttpClient, at paths relative to
 * AppSettings.CurrentEndpoint. The endpoint is read on each call, so a changed setting applies to
 * the next request. Any non-success status throws HttpRequestException to the caller.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using NeoNatalie.Live.Services;
using NeoNatalie.Live.Storage.Remote.DTOs;
using NewbornTraining.Common.Models.Records;
using Newtonsoft.Json;

namespace NeoNatalie.Live.Storage.Remote
{
    /// <summary>
    /// The training web API at AppSettings.CurrentEndpoint: learners and scenarios of an owner go
    /// both ways, sessions only up.
    /// </summary>
    public class TrainingApiClient
    {
        /// <summary>
        /// Static and shared by all instances so connections are reused; it has no base address
        /// because the endpoint can change between calls.
        /// </summary>
        private static readonly HttpClient Http = new HttpClient();
        private readonly AppSettings _appSettings;

        public TrainingApiClient(AppSettings appSettings) => _appSettings = appSettings;

        public Task<List<LearnerDto>> GetLearnersAsync(Guid owner) => GetAsync<List<LearnerDto>>($"learners?owner={owner}");
        public Task PostLearnerAsync(LearnerDto learner) => PostAsync("learners", learner);
        public Task<List<CustomScenarioDescription>> GetScenariosAsync(Guid owner) => GetAsync<List<CustomScenarioDescription>>($"scenarios?owner={owner}");
        public Task PostScenarioAsync(CustomScenarioDescription scenario) => PostAsync("scenarios", scenario);
        public Task PostSessionAsync(SessionSummary session) => PostAsync("sessions", session);

        /// <summary>
        /// Relative resolution follows URI rules: with an endpoint path of /api/, learners resolves
        /// to /api/learners, but with /api and no trailing slash it resolves to /learners.
        /// </summary>
        private Uri Address(string path) => new Uri(new Uri(_appSettings.CurrentEndpoint), path);

        private async Task<T> GetAsync<T>(string path)
        {
            var response = await Http.GetAsync(Address(path));
            response.EnsureSuccessStatusCode();
            return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
        }

        private async Task PostAsync(string path, object body)
        {
            var content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            (await Http.PostAsync(Address(path), content)).EnsureSuccessStatusCode();
        }
    }
}
