using System.ComponentModel;

namespace Gartetix.GartetixX.Data
{
	/// <summary>
	/// Der Status des Servercalls
	/// </summary>
	[DefaultValue(0)]
	public enum ServerCallStatus
	{
		/// <summary>
		/// Standardwert. Gibt an, daß noch kein Call übermittelt wurde.
		/// </summary>
		NoCallSubmitted = 0,
		/// <summary>
		/// Der Call welcher sich im ServerCallParameter befindet, ist bereitgestellt.
		/// </summary>
		CallIsPreparedAtClient = 1,
		/// <summary>
		/// Der Call welcher sich im ServerCallParameter befindet, wurde an den Server übermittelt.
		/// </summary>
		WaitingForAnswer = 2,
		/// <summary>
		/// Der Server hat geantwortet, in der Answer befindet sich nun ein Result. Dieses Result wird vom Client jedoch zuerst noch verarbeitet.
		/// </summary>
		AnswerReceivedAndPreparing = 3,
		/// <summary>
		/// Der Server hat geantwortet und der Client hat das Result in der Answer bereitgestellt. Die Datengrundlage ist nun vorhanden.
		/// </summary>
		AnswerReceivedAndReady = 4,
		/// <summary>
		/// Der Call ist nicht erfolgreich gewesen.
		/// </summary>
		CallUnsuccessfull = 5
	}
}
