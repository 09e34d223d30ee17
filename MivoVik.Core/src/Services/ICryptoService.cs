/*
 * Declares CRC-16 checksums of byte arrays, a file's MD5 as text, and random strings.
 */
namespace MivoVik.Core.Services
{
    public interface ICryptoService
    {
        ushort CalculateCrc16(byte[] data);
        byte[] CalculateCrc16Bytes(byte[] data);
        string CalculateFileMd5(string path);
        string GetRandomString(int length);
    }
}
