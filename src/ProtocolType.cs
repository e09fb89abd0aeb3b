namespace Gartetix.GartetixX.Data;
/// <summary>
/// Protocol and ProcessProtocolMeeting equal Continuous, so a switch cannot give them separate
/// cases.
/// </summary>
public enum ProtocolType
{ 
    Continuous = 0,      //Continuous
    Memo = 1,            //Memo
    OneTimeReport = 2,   //OneTime
    // Weitere Namen für das fortlaufende Protokoll, wie sie in Teilen des Codes verwendet werden (gleicher Wert)
    Protocol = Continuous,
    ProcessProtocolMeeting = Continuous
}
