/*
 * Builds Modbus RTU frames (address, function code, body, CRC), writes them to an IO device and
 * polls for the reply until a millisecond budget runs out. It parses read-holding-registers and
 * write-single-register replies, and it checks each reply's CRC before returning it. The blocking
 * Send and the awaitable SendAsync follow the same steps but split the incoming bytes differently,
 * and only SendAsync handles exception replies and keeps the raw bytes. Both public send paths go
 * through CreatePacket, so every request carries a CRC from the same crypto service.
 */
using MivoVik.Core.Services;
using MvvmCross;
using MivoVik.Core.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NLog;

namespace MivoVik.Core.Hal.Modbus
{
    public class ModbusSlave
    {
        /// <summary>
        /// Pause after writing a frame, before the first check for reply bytes.
        /// </summary>
        private const int RtuSleep = 10; //10 ms delay

        /// <summary>
        /// Resolved from the MvvmCross IoC container on every access with no caching, so
        /// ICryptoService must be registered before the first packet is built or checked.
        /// </summary>
        private ICryptoService Crypto
        {
            get => Mvx.IoCProvider.Resolve<ICryptoService>();
        }

        /// <summary>
        /// Budget in milliseconds for one reply; each polling loop subtracts its own delay from a
        /// local copy, so every send starts with the full amount.
        /// </summary>
        private int _rspTimeout;        //response timeout to wait for the response

        public ModbusSlave(IModbusIoDevice iODevice, byte modbusAddress, int responseTimeout)
        {
            IODevice = iODevice;
            Address = modbusAddress;
            _rspTimeout = responseTimeout;
        }

        public byte Address
        {
            get;
        }

        public IModbusIoDevice IODevice
        {
            get;
            set;
        }

        /// <summary>
        /// Splits both values big-endian into four bytes: 0x1B00 and 0x0D12 give 1B 00 0D 12.
        /// </summary>
        private byte[] CreateFixedSizeBody(ushort v1, ushort v2)
        {
            return new byte[] { (byte)((v1 & 0xFF00) >> 8), (byte)(v1 & 0x00FF),
            (byte)((v2 & 0xFF00) >> 8), (byte)(v2 & 0x00FF)};
        }

        /// <summary>
        /// Frame is address, function code, body, then two CRC bytes, so a four-byte body gives an
        /// eight-byte packet. The fan flag addresses the next slave up, and the byte cast wraps 255
        /// + 1 to 0.
        /// </summary>
        private byte[] CreatePacket(ModbusFunctionCode functionCode, byte[] body, bool isFanInverter)
        {
            byte[] packet = new byte[body.Length + 4];
            if (isFanInverter)
            {
                packet[0] = (byte)(Address + 1);
            }
            else
            {
                packet[0] = Address;
            }
            packet[1] = (byte)functionCode;
            System.Array.Copy(body, 0, packet, 2, body.Length);
            // The CRC covers everything except the two slots it will fill, which is the address,
            // the function code and the body. crc[1] is stored before crc[0].
            byte[] crc = Crypto.CalculateCrc16Bytes(packet.Take(packet.Length - 2).ToArray());
            packet[packet.Length - 2] = crc[1];
            packet[packet.Length - 1] = crc[0];
            return packet;
        }

        public ModbusResponse SendFixedSizeCommand(ModbusFunctionCode functionCode, ushort v1, ushort v2, bool isFanInverter = false)
        {
            byte[] body = CreateFixedSizeBody(v1, v2);
            return SendCommand(functionCode, body, isFanInverter);
        }

        public async Task<ModbusResponse> SendFixedSizeCommandAsync(ModbusFunctionCode functionCode, ushort v1, ushort v2, bool isFanInverter = false)
        {
            byte[] body = CreateFixedSizeBody(v1, v2);
            var response = await SendCommandAsync(functionCode, body, isFanInverter);
            if (response != null && response.Data != null)
            {
                // Only the async fixed-size path logs the received bytes, and only when the reply
                // carries data.
                LogManager.GetCurrentClassLogger().Debug("Receive: " + BitConverter.ToString(response.Data));
            }
            return response;
        }

        public ModbusResponse SendCommand(ModbusFunctionCode functionCode, byte[] body, bool isFanInverter)
        {
            return Send(CreatePacket(functionCode, body, isFanInverter));
        }

        public async Task<ModbusResponse> SendCommandAsync(ModbusFunctionCode functionCode, byte[] body, bool isFanInverter)
        {
            return await SendAsync(CreatePacket(functionCode, body, isFanInverter));
        }

        /// <summary>
        /// Blocking send: it writes the frame, waits with Wait() on delays and returns WriteError
        /// or ResponseTimeout as error codes instead of throwing. It holds the calling thread for
        /// up to the whole timeout.
        /// </summary>
        private ModbusResponse Send(byte[] data)
        {
            var result = new ModbusResponse();
            //Send data on modbus
            try
            {
                IODevice.WriteBytes(data);
            }
            catch (Exception)
            {
                result.Error = ModbusResponse.ErrorCode.WriteError;
                return result;
            }
            // Wait() blocks this thread for the pause, unlike SendAsync, which awaits it.
            Task.Delay(RtuSleep).Wait();
            int timeout = _rspTimeout;
            while (timeout > 0)
            {
                //At lease read 5 bytes
                if (IODevice.AvaliableBytes < 5)
                {
                    Task.Delay(5).Wait();
                    timeout -= 5;
                }
                else
                {
                    // A byte that does not match the request's address is dropped and the loop
                    // reads on. The timeout is only reduced while waiting for bytes, not for each
                    // byte dropped.
                    byte slaveAddr = IODevice.ReadByte();
                    if (slaveAddr == data[0])
                    {
                        var functionCode = IODevice.ReadByte();
                        if (functionCode == data[1])
                        {
                            byte[] header = new byte[2];
                            header[0] = slaveAddr;
                            header[1] = functionCode;
                            // Five bytes are now taken: address, function code and three more kept
                            // as dataLength and crc. Later branches reuse these three as the start
                            // of longer replies.
                            byte dataLength = IODevice.ReadByte();
                            var crc = IODevice.ReadBytes(2);
                            // A length of 1 to 4 is first tried as a complete five-byte frame;
                            // only a passing CRC returns it, otherwise the error is cleared and
                            // parsing continues with the longer forms.
                            if (dataLength >= 1 && dataLength <= 4)
                            {
                                result.Data = header.Concat(new byte[] { dataLength }).Concat(crc).ToArray();
                                result = VarifyResult(result);
                                if (result.Error != ModbusResponse.ErrorCode.ChecksumError)
                                {
                                    return result;
                                }
                                result.Error = ModbusResponse.ErrorCode.NoError;
                            }
                            if ((byte)ModbusFunctionCode.ReadHoldingRegisters == functionCode)
                            {
                                // For a register read, dataLength is the byte count and two of
                                // those bytes already sit in crc. Reading dataSize - 2 more and
                                // then two CRC bytes rebuilds the frame. A count of 6 reads four
                                // further data bytes, then the CRC.
                                var dataSize = dataLength;
                                while (IODevice.AvaliableBytes < dataSize && timeout > 0)
                                {
                                    // Waits in 50 ms steps against the same budget; if the bytes
                                    // never arrive, the outer loop ends with ResponseTimeout.
                                    timeout -= 50;
                                    Task.Delay(50).Wait();
                                }
                                if (IODevice.AvaliableBytes >= dataSize)
                                {
                                    if (dataSize > 0)
                                    {
                                        var data1 = crc.Concat(IODevice.ReadBytes(dataSize - 2)).ToArray();
                                        crc = IODevice.ReadBytes(2);
                                        result.Data = header.Concat(new byte[] { dataSize }).Concat(data1).Concat(crc).ToArray();
                                    }
                                    else
                                    {
                                        result.Data = header.Concat(new byte[] { dataSize }).Concat(crc).ToArray();
                                    }
                                    return VarifyResult(result);
                                }
                            }
                            else if ((byte)ModbusFunctionCode.WriteSingleRegister == functionCode)
                            {
                                while (IODevice.AvaliableBytes < 3 && timeout > 0)
                                {
                                    timeout -= 50;
                                    Task.Delay(50).Wait();
                                }
                                if (IODevice.AvaliableBytes >= 3)
                                {
                                    // The echo reply is register high, register low, value high,
                                    // value low and CRC. dataLength and crc already hold the first
                                    // three of these, so only the value's low byte and the CRC
                                    // remain to read.
                                    var registerAddress = new byte[2] { dataLength, crc[0] };
                                    var registerValue = new byte[2] { crc[1], IODevice.ReadByte() };
                                    crc = IODevice.ReadBytes(2);
                                    result.Data = header.Concat(registerAddress).Concat(registerValue).Concat(crc).ToArray();
                                    return VarifyResult(result);
                                }
                            }
                        }
                    }
                }
            }
            // Reached once the budget is spent without a complete frame matching the request's
            // address and function code.
            result.Error = ModbusResponse.ErrorCode.ResponseTimeout;
            return result;
        }

        /// <summary>
        /// Awaitable send. It logs the frame, and rawBuffer records each byte read so that a
        /// timeout result can return everything that arrived, including bytes dropped before a
        /// matching address.
        /// </summary>
        private async Task<ModbusResponse> SendAsync(byte[] data)
        {
            var result = new ModbusResponse();
            //Send data on modbus
            LogManager.GetCurrentClassLogger().Debug("Send data: " + BitConverter.ToString(data));
            try
            {
                await IODevice.WriteBytesAsync(data);
            }
            catch (Exception)
            {
                result.Error = ModbusResponse.ErrorCode.WriteError;
                return result;
            }
            await Task.Delay(RtuSleep);
            int timeout = _rspTimeout;
            List<byte> rawBuffer = new List<byte>();
            while (timeout > 0)
            {
                //At lease read 5 bytes
                if (IODevice.AvaliableBytes < 5)
                {
                    await Task.Delay(5);
                    timeout -= 5;
                }
                else
                {
                    // Unlike the blocking path, this reads one byte at a time and keeps each one,
                    // so the byte count is read on its own below.
                    byte slaveAddr = await IODevice.ReadByteAsync();
                    rawBuffer.Add(slaveAddr);
                    if (slaveAddr == data[0])
                    {
                        byte functionCode = await IODevice.ReadByteAsync();
                        rawBuffer.Add(functionCode);
                        var requestFunctionCode = data[1];
                        {
                            if (functionCode == requestFunctionCode)
                            {
                                byte[] header = new byte[] { slaveAddr, functionCode };
                                if ((byte)ModbusFunctionCode.ReadHoldingRegisters == functionCode)
                                {
                                    byte dataLength = await IODevice.ReadByteAsync();
                                    // Waits in 5 ms steps until the count's worth of data is
                                    // buffered, then reads that many data bytes followed by two
                                    // CRC bytes.
                                    while (IODevice.AvaliableBytes < dataLength && timeout > 0)
                                    {
                                        timeout -= 5;
                                        await Task.Delay(5);
                                    }
                                    if (IODevice.AvaliableBytes >= dataLength)
                                    {
                                        if (dataLength > 0)
                                        {
                                            var content = await IODevice.ReadBytesAsync(dataLength);
                                            byte[] crc = await IODevice.ReadBytesAsync(2);
                                            result.Data = header.Concat(new byte[] { dataLength }).Concat(content).Concat(crc).ToArray();

                                            rawBuffer.AddRange(content);
                                            rawBuffer.AddRange(crc);
                                        }

                                        // With a byte count of zero no Data is set here, so
                                        // verification runs on whatever Data the result already
                                        // holds.
                                        return VarifyResult(result);
                                    }
                                }
                                else if ((byte)ModbusFunctionCode.WriteSingleRegister == functionCode)
                                {
                                    // Six bytes cover the echoed register address, the value and
                                    // the CRC that follow the function code.
                                    while (IODevice.AvaliableBytes < 6 && timeout > 0)
                                    {
                                        timeout -= 50;
                                        await Task.Delay(50);
                                    }
                                    if (IODevice.AvaliableBytes >= 6)
                                    {
                                        var registerAddress = await IODevice.ReadBytesAsync(2);
                                        rawBuffer.AddRange(registerAddress);
                                        var registerValue = await IODevice.ReadBytesAsync(2);
                                        rawBuffer.AddRange(registerValue);
                                        var crc = await IODevice.ReadBytesAsync(2);
                                        rawBuffer.AddRange(crc);
                                        result.Data = header.Concat(registerAddress).Concat(registerValue).Concat(crc).ToArray();
                                        return VarifyResult(result);
                                    }
                                }
                            }
                            //We have error
                            else if ((byte)(requestFunctionCode | 0x80) == functionCode)
                            {
                                byte dataLength = await IODevice.ReadByteAsync();
                                rawBuffer.Add(dataLength);
                                byte[] crc = await IODevice.ReadBytesAsync(2);
                                rawBuffer.AddRange(crc);
                                // The exception code is cast straight onto ErrorCode, so its
                                // values must line up with that enum. A failing CRC then
                                // overwrites it with ChecksumError. The CRC covers the last five
                                // bytes read, the reply itself, not bytes dropped before it.
                                result.Error = (ModbusResponse.ErrorCode)dataLength;
                                result.Data = rawBuffer.Skip(rawBuffer.Count - 5).ToArray();
                                return VarifyResult(result);
                            }
                        }
                    }
                }
            }
            // Bytes still waiting at timeout are taken with the parameterless read and added to
            // rawBuffer, so the returned Data shows everything received.
            if (IODevice.AvaliableBytes > 0)
            {
                rawBuffer.AddRange(await IODevice.ReadBytesAsync());
            }
            result.Error = ModbusResponse.ErrorCode.ResponseTimeout;
            result.Data = rawBuffer.ToArray();
            return result;
        }

        /// <summary>
        /// Recomputes the CRC over all bytes but the last two and compares it with the response's
        /// Checksum. Only a mismatch changes Error, so an exception code set earlier survives a
        /// passing check. The same object is returned.
        /// </summary>
        private ModbusResponse VarifyResult(ModbusResponse result)
        {
            if (Crypto.CalculateCrc16(result.Data.Take(result.Data.Length - 2).ToArray()) != result.Checksum)
            {
                result.Error = ModbusResponse.ErrorCode.ChecksumError;
            }
            return result;
        }
    }
}
