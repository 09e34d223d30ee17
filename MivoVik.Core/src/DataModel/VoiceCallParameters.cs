/*
 * Caller number, serial id and call reason for placing a voice call.
 */
namespace MivoVik.Core.DataModel
{
    public class VoiceCallParameters
    {
        public string CallerPhoneNumber { get; set; }

        public string SerialId { get; set; }

        public string CallReason { get; set; }
    }
}
