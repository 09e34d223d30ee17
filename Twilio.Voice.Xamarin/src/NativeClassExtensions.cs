/*
 * Converts the wrapper option and codec types into native objects made by builders, which
 * Voice.Connect then hands to the native SDK. It also wraps a native call together with its
 * listener. ConnectOptions.ToNative calls the IceOptions, AudioCodec and IceServer converters for
 * whichever optional parts are set.
 */
using System;
using System.Linq;
using Twilio.Voice.Xamarin.Platforms.Android;
using Twilio.Voice.Xamarin.Platforms.Android.Extensions;

#pragma warning disable CA1416
#nullable enable

namespace Twilio.Voice.Xamarin
{
    internal static class NativeClassExtensions
    {
        public static Call ToCommon(this Com.Twilio.Voice.Call call, CallListener callListener)
        {
            return new Call(call, callListener);
        }

        public static Com.Twilio.Voice.ConnectOptions ToNative(this ConnectOptions options)
        {
            // Null options throw ArgumentNullException before any builder is created.
            if (options == null)
            {
                throw new ArgumentNullException(nameof(options));
            }
            var builder = new Com.Twilio.Voice.ConnectOptions.Builder(options.AccessToken);
            builder.EnableDscp(options.EnableDscp);
            builder.EnableIceGatheringOnAnyAddressPorts(options.EnableIceGatheringOnAnyAddressPorts);
            // Each optional part is copied only when it is non-null; otherwise the builder keeps
            // its own default.
            if (options.IceOptions != null)
            {
                builder.IceOptions(options.IceOptions.ToNative());
            }
            if (options.Params != null)
            {
                builder.Params(options.Params);
            }
            if (options.PreferAudioCodecs != null)
            {
                builder.PreferAudioCodecs(options.PreferAudioCodecs.Select(codec => codec.ToNative()).ToList());
            }
            return builder.Build();
        }

        public static Com.Twilio.Voice.IceOptions ToNative(this IceOptions options)
        {
            var builder = new Com.Twilio.Voice.IceOptions.Builder();
            // Null options or a null server collection leave ICE servers unset. Null options also
            // skip the transport policy, so the result comes from a builder with no settings
            // applied.
            if (options?.IceServers != null)
            {
                builder.IceServers(options.IceServers.Select(server => server.ToNative()!).ToHashSet());
            }
            if(options != null)
            {
                builder.IceTransportPolicy(options.IceTransportPolicy.ToNative());
            }
            return builder!.Build();
        }

        public static Com.Twilio.Voice.AudioCodec ToNative(this AudioCodec codec)
        {
            // Opus keeps its MaxAverageBitrate and PCMU carries no settings. Any other subclass,
            // or a null codec, falls to the discard arm and throws.
            return codec switch
            {
                OpusCodec c => new Com.Twilio.Voice.OpusCodec(c.MaxAverageBitrate),
                PcmuCodec _ => new Com.Twilio.Voice.PcmuCodec(),
                _ => throw new Exception($"Codec {codec} is not supported."),
            };
        }

        public static Com.Twilio.Voice.IceServer? ToNative(this IceServer server)
        {
            if (server == null) return null;
            return new Com.Twilio.Voice.IceServer(server.Url, server.Username, server.Password);
        }
    }
}
