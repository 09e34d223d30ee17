/*
 * One remote Modbus command as exchanged in JSON with the server and also stored as a SQLite row
 * keyed by ID. Every JSON field is held as a string, including the register address, the written
 * value, the dates and the completion flag, so callers must parse them themselves. RetriedCount is
 * the only field kept out of JSON.
 */
using Newtonsoft.Json;
using SQLite;

namespace MivoVik.Core.DataModel
{
    public class CompressorRemoteCommand
    {
        /// <summary>
        /// The server's "id" doubles as the table's primary key, so saving a command with an
        /// existing id targets that row.
        /// </summary>
        [PrimaryKey, JsonProperty(PropertyName = "id")]
        public string ID { get; set; }

        [JsonProperty(PropertyName = "CSRID")]
        public string CSRID { get; set; }

        [JsonProperty(PropertyName = "Command_Assigned_By")]
        public string AssignedBy { get; set; }

        [JsonProperty(PropertyName = "Compressor_Serial")]
        public string CompressorSerial { get; set; }

        [JsonProperty(PropertyName = "Password_To_initiate_Modbus")]
        public string ModbusPassword { get; set; }

        [JsonProperty(PropertyName = "Modbus_Address")]
        public string ModbusSlaveAddress { get; set; }

        [JsonProperty(PropertyName = "Modbus_Command_ID")]
        public string ModbusCommandId { get; set; }

        [JsonProperty(PropertyName = "Command_Type")]
        public string CommandType { get; set; }

        /// <summary>
        /// The register address and the value to write stay raw strings here; turning them into
        /// numbers happens outside this type.
        /// </summary>
        [JsonProperty(PropertyName = "Command_Register_Address")]
        public string RegisterAddress { get; set; }

        [JsonProperty(PropertyName = "Value_to_Write_to_Address")]
        public string Value { get; set; }

        [JsonProperty(PropertyName = "Extended_command_Value_1")]
        public string ExtendedValue1 { get; set; }

        [JsonProperty(PropertyName = "Extended_command_Value_2")]
        public string ExtendedValue2 { get; set; }

        [JsonProperty(PropertyName = "Date_Command_Registered")]
        public string RegisterDate { get; set; }

        [JsonProperty(PropertyName = "Date_Command_Received")]
        public string ReceivedDate { get; set; }

        [JsonProperty(PropertyName = "Data_Error_Returned_1")]
        public string ErrorReturned1 { get; set; }

        [JsonProperty(PropertyName = "Data_Error_Returned_2")]
        public string ErrorReturned2 { get; set; }

        /// <summary>
        /// The completion state arrives as text, not a bool, so checks must compare strings.
        /// </summary>
        [JsonProperty(PropertyName = "complete")]
        public string Complete { get; set; }

        [JsonProperty(PropertyName = "Can_Exec_At_Run")]
        public string CanExecuteAtRun { get; set; }

        [JsonProperty(PropertyName = "Error_Log")]
        public string ErrorLog { get; set; }

        /// <summary>
        /// Has [JsonIgnore] but no SQLite ignore, so the retry count is kept in the local table and
        /// never sent to or read from the server.
        /// </summary>
        [JsonIgnore]
        public int RetriedCount { get; set; }
    }
}
