/*
 * Sends HTTP requests to the backend and turns the replies into typed results, and also checks
 * whether the server answers pings. PostAsync forwards to SendAsync, which checks network access,
 * creates a new HttpClient for each call and sends the request. It then either returns the raw
 * reply text or deserializes the reply from JSON. Failures are logged and reach callers as
 * default(T), which is null for reference types, rather than as exceptions.
 */
using NLog;
using Xamarin.Essentials;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

using System.Net.NetworkInformation;

namespace MivoVik.Core.Services
{
    public class ProxyService : IProxyService
    {
        public async Task<bool> CheckServerAvailable()
        {
            try
            {
                using var pingSender = new Ping();
                // Up to ten pings are sent one after another; the first successful reply returns
                // true, and false comes only after all ten fail.
                for (int i = 0; i < 10; i++)
                {
                    var reply = await pingSender.SendPingAsync(AppConstants.ServicePaths.StatusHost);
                    if (reply.Status == IPStatus.Success)
                    {
                        return true;
                    }
                }

                return false;
            }
            catch (Exception e)
            {
                // An exception from Ping is logged and reported the same way as an unreachable
                // server.
                LogManager.GetCurrentClassLogger().Error(e);
                return false;
            }
        }

        public async Task<T> PostAsync<T>(string url, object body = null, Dictionary<string, string> headers = null)
        {
            return await SendAsync<T>(url, HttpMethod.Post, body, headers);
        }

        private async Task<T> SendAsync<T>(string url, HttpMethod httpMethod, object body = null, Dictionary<string, string> headers = null)
        {
            // Without internet access no request is attempted, and callers get default(T).
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                LogManager.GetCurrentClassLogger().Error("No internet connection");
                return default(T);
            }

            var result = default(T);
            using (var httpClient = new HttpClient())
            {
                // A request that takes longer than 20 seconds is cancelled; the catch below turns
                // that exception into default(T).
                httpClient.Timeout = TimeSpan.FromMilliseconds(20000);
                try
                {
                    if (headers != null)
                    {
                        foreach (var header in headers)
                        {
                            httpClient.DefaultRequestHeaders.Add(header.Key, header.Value);
                        }
                    }

                    var requestAddress = url;
                    HttpResponseMessage message = null;

                    LogManager.GetCurrentClassLogger().Debug($"{httpMethod}: {url}");
                    if (httpMethod == HttpMethod.Get)
                    {
                        message = await httpClient.GetAsync(requestAddress).ConfigureAwait(false);
                    }
                    else if (httpMethod == HttpMethod.Post)
                    {
                        // A null body is serialized as the JSON text null, so a POST always
                        // carries a body.
                        using (var content = new StringContent(JsonConvert.SerializeObject(body), System.Text.Encoding.UTF8))
                        {
                            content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");
                            LogManager.GetCurrentClassLogger().Debug($"POST: ");
                            LogManager.GetCurrentClassLogger().Debug(await content.ReadAsStringAsync());
                            message = await httpClient.PostAsync(requestAddress, content).ConfigureAwait(false);
                        }
                    }
                    else if (httpMethod == HttpMethod.Put)
                    {
                        using (var content = new StringContent(JsonConvert.SerializeObject(body)))
                        {
                            content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");
                            message = await httpClient.PutAsync(requestAddress, content).ConfigureAwait(false);
                        }
                    }
                    else if (httpMethod == HttpMethod.Delete)
                    {
                        message = await httpClient.DeleteAsync(requestAddress).ConfigureAwait(false);
                    }

                    // EnsureSuccessStatusCode throws on a non-success status, which the catch
                    // turns into default(T), so the IsSuccessStatusCode check after it is true
                    // whenever it is reached.
                    if (message != null && message.EnsureSuccessStatusCode().IsSuccessStatusCode)
                    {
                        var resultJson = await message.Content.ReadAsStringAsync();
                        if (!string.IsNullOrWhiteSpace(resultJson))
                        {
                            LogManager.GetCurrentClassLogger().Debug("[" + url + "] response: " + resultJson);

                            // When T is string the reply text is returned unparsed, which the
                            // sales tax lookup relies on; any other T is deserialized from JSON,
                            // and an empty or whitespace reply leaves default(T).
                            if (typeof(T) == typeof(string))
                            {
                                result = (T)(object)resultJson;
                            }
                            else
                            {
                                result = JsonConvert.DeserializeObject<T>(resultJson);
                            }
                        }
                    }

                    return result;
                }
                catch (Exception ex)
                {
                    // Exceptions are logged only at debug level, and result, which is still
                    // default(T) at this point, is returned.
                    LogManager.GetCurrentClassLogger().Debug(ex);
                    return result;
                }
            }
        }
    }
}
