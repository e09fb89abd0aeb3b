using System.Linq.Expressions;

using System.Data.Entity;
using System.Data.Entity.Infrastructure;



namespace Gartetix.GartetixX.Data;

/// <summary>
/// Class for deleting data that is marked as deletable
/// </summary>
public static partial class XControllerCleanDatabase
{

}
