#pragma warning disable CA1416
#nullable enable

namespace Twilio.Voice.Xamarin
{
    /// <summary>
    /// A single STUN or TURN server entry, converted to the native type at connect time.
    /// </summary>
    public class IceServer
    {
        /// <summary>
        ///     The URL to a STUN or TURN server.
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        ///     The employed username for authentication. In STUN, username is never used. <see cref="Url"/>
        ///     must start with turn: or turns:
        /// </summary>
        public string? Username { get; set; }

        /// <summary>
        ///     The credential to employ during authentication. In STUN, password is never used. <see cref="Url"/>
        ///     must start with turn: or turns:
        /// </summary>
        public string? Password { get; set; }

        /// <summary>
        /// Username and password are meant for turn: or turns: URLs; the URL prefix is not checked.
        /// </summary>
        public IceServer(string url, string username, string password)
        {
            Url = url;
            Username = username;
            Password = password;
        }

        /// <summary>
        /// STUN form: Username and Password stay null.
        /// </summary>
        public IceServer(string url)
        {
            Url = url;
        }
    }
}
