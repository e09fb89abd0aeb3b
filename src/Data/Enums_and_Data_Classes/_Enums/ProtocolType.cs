namespace Gartetix.GartetixX.Data;
public enum ProtocolType
{ 
    Continuous = 0,      //Continuous
    Memo = 1,            //Memo
    OneTimeReport = 2   //OneTime
}
