/*
 * Holds a raw Modbus response frame and an error code. Checksum reads the last two bytes as a
 * big-endian value. ValueAt decodes 16-bit register values that start after the three header bytes
 * of a read response.
 */
using System;
using System.Linq;

namespace MivoVik.Core.Hal.Modbus
{
    public class ModbusResponse
    {
        /// <summary>
        /// Values 1 to 11 follow the Modbus exception code numbering, with 9 unused.
        /// </summary>
        public enum ErrorCode : byte
        {
            NoError = 0,
            UnsupportedFunction = 1,
            InvalidRegisterAddress = 2,
            InvalidRequestData = 3,
            SlaveDeviceFailure = 4,
            Acknowledge = 5,
            SlaveDeviceBusy = 6,
            NegativeAcknowledge = 7,
            MemoryParityError = 8,
            GatewayPathUnavailable = 10,
            GatewayTargetDeviceFailedToRespond = 11,
            ResponseTimeout = 12,
            ChecksumError = 13,
            WriteError = 14
        };

        public ErrorCode Error { get; internal set; }

        public byte[]? Data { get; internal set; }

        // checksum is in big-endian
        public ushort Checksum
        {
            // Example: a frame ending in A1 B2 is reversed to B2 A1, which BitConverter reads as
            // 0xA1B2 on little-endian hosts. Frames shorter than 2 bytes give 0.
            get
            {
                ushort checksum = 0x00;
                if (Data?.Length >= 2)
                {
                    checksum = BitConverter.ToUInt16(Data.Skip(Data.Length - 2).Reverse().ToArray(), 0);
                }
                return checksum;
            }
        }

        public T ValueAt<T>(int index)
        {
            // Offset 3 skips the address, function code and byte-count bytes; index 1 reads
            // Data[5] high and Data[6] low.
            var value = ((Data[3 + index*2] << 8) | (Data[4 + index*2] & 0xFF));
            if (typeof(T) == typeof(Single) || typeof(T) == typeof(Double))
            {
                // Converts the integer numerically rather than reinterpreting its bits, so
                // register 0x0102 becomes 258.0.
                return (T) Convert.ChangeType(Convert.ToSingle(value), typeof(T));
            }
            else
            {
                // Convert.ChangeType throws OverflowException when the value does not fit T, e.g.
                // 258 as byte.
                return (T) Convert.ChangeType(value, typeof(T));
            }
        }
    }
}
