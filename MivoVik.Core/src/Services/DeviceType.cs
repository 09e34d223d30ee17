namespace MivoVik.Core.Services
{
    /// <summary>
    /// Stored as an int in the "SelectedDeviceType" preference; -1 (nothing stored) asks the user.
    /// </summary>
    public enum DeviceType
    {
        Unknown = -1,
        SerialPort = 0,
        Bluetooth = 1,
        BluetoothLE = 2
    }
}
