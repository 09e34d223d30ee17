/*
 * Wraps the CRC-16 helper and adds two more tools: an MD5 digest of a file and a random string of
 * letters and digits. No method keeps state between calls, so the parameterless constructor does
 * nothing.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace MivoVik.Core.Services
{
    public class CryptoService:ICryptoService
    {
        public CryptoService()
        {
        }

        /// <summary>
        /// Folds the two checksum bytes into one value with BitConverter, so on a little-endian
        /// machine a CRC of 0x1234 comes back as 0x3412.
        /// </summary>
        public ushort CalculateCrc16(byte[] data)
        {
            return Crc16.CalculateChecksum(data);
        }

        /// <summary>
        /// Returns the CRC high byte first, e.g. 0x1234 gives {0x12, 0x34}.
        /// </summary>
        public byte[] CalculateCrc16Bytes(byte[] data)
        {
            return Crc16.CalculateChecksumBytes(data);
        }

        public string CalculateFileMd5(string path)
        {
            // A null, empty or missing path yields an empty string rather than an exception.
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return string.Empty;
            }

            NLog.LogManager.GetCurrentClassLogger().Debug("Checking MD5");
            // FileShare.ReadWrite lets the hash be taken while another writer still holds the file
            // open.
            using var hashStream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            var bytes = MD5.HashData(hashStream);
            hashStream.Close();
            // The sixteen hash bytes become 32 uppercase hex characters once the dashes
            // BitConverter puts between pairs are removed.
            return BitConverter.ToString(bytes).Replace("-", "");
        }

        public string GetRandomString(int length)
        {
            // An unseeded Random takes a random seed of its own, so no two calls share a sequence.
            var randomizer = new Random();
            var sb = new System.Text.StringBuilder();
            for (int i = 0; i < length; i++)
            {
                // Each position is an uppercase letter, a lowercase letter or a digit, each with
                // equal chance; a length of zero or less gives an empty string.
                var charIndicator = randomizer.Next(3);
                long charValue = 0;
                switch(charIndicator)
                {
                    case 0:
                        // NextDouble lies in [0,1), so scaling by 25, adding 65 and rounding gives
                        // 65 to 90, that is 'A' to 'Z'; the lowercase case below does the same
                        // from 97 to 122.
                        charValue = Convert.ToInt64(Math.Round(randomizer.NextDouble() * 25 + 65));
                        sb.Append((char)charValue);
                        break;
                    case 1:
                        charValue = Convert.ToInt64(Math.Round(randomizer.NextDouble() * 25 + 97));
                        sb.Append((char)charValue);
                        break;
                    case 2:
                        sb.Append(randomizer.Next(10));
                        break;
                    default:
                        break;
                }
            }
            return sb.ToString();
        }
    }
}
