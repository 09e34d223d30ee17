using System;
using System.Linq;

namespace MivoVik.Core.Services
{
    public class Crc16
    {
        public static ushort CalculateChecksum(byte[] bytes) {
            // BitConverter reads the two bytes in machine byte order, so on little-endian hardware
            // the returned value has its bytes swapped relative to ModRtuCrc.
            return BitConverter.ToUInt16(CalculateChecksumBytes(bytes).ToArray(), 0);
        }
        /// <summary>
        /// Returns the CRC high byte first; a null array throws on bytes.Length.
        /// </summary>
        public static byte[] CalculateChecksumBytes(byte[] bytes) {
            ushort crc = ModRtuCrc(bytes, bytes.Length);
            return new byte[] { (byte)((crc>>8) & 0xFF), (byte)(crc & 0xFF) };
        }
        /// <summary>
        /// Reflected CRC-16 with initial value 0xFFFF and polynomial 0xA001, as used by Modbus RTU;
        /// only the first len bytes of buf are included.
        /// </summary>
        public static ushort ModRtuCrc(byte[] buf, int len) {

            ushort crc = 0xFFFF;

            for (int pos = 0; pos < len; pos++) {

                crc ^= (ushort)buf[pos];    // XOR byte into least sig. byte of crc

                for (int i = 8; i != 0; i--) {  // Loop over each bit

                    if ((crc & 0x0001) != 0) {  // If the LSB is set

                        crc >>= 1;              // Shift right and XOR 0xA001

                        crc ^= 0xA001;

                    } else                          // Else LSB is not set

                        crc >>= 1;                    // Just shift right

                }

            }
            return crc;

        }
    }
}
