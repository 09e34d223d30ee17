/*
 * Adds ToReadableString, which formats Twilio ConnectOptions as text; for example, token T with
 * param {to, 5} gives "Access Token: T,\nParams: {to, 5}".
 */
using System.Linq;
using Twilio.Voice.Xamarin;

namespace MivoVik.Core.ViewModels
{
    internal static class ConnectOptionsExtensionsTemp
    {
        public static string ToReadableString(this ConnectOptions options)
        {
            string params_ = string.Join(", ", options.Params.Select(kv => "{" + kv.Key + ", " + kv.Value + "}"));
            return $"Access Token: {options.AccessToken},\nParams: {params_}";
        }
    }
}
