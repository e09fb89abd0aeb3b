// Eigener Projektcode: ergänzt, weil der erste Commit ihn nicht enthielt.
namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Der Update-Typ (live, debug, usw.) einer Version/eines Updates. Der Code verwendet keinen benannten Wert.
    /// </summary>
    public enum UpdateType
    {
    }

    /// <summary>
    /// Status eines Updates auf dem Server. Der Code verwendet keinen benannten Wert.
    /// </summary>
    public enum UpdateStatusEnum
    {
    }

    /// <summary>
    /// Status eines Benutzerkontos auf dem Server. Der Code verwendet keinen benannten Wert.
    /// </summary>
    public enum UserStatusEnum
    {
    }

    /// <summary>
    /// Servertyp einer TConf-Server-Einstellung. Der Code verwendet keinen benannten Wert.
    /// </summary>
    public enum TConf_ServerType
    {
    }
}
