using System;
using Newtonsoft.Json;

namespace Gartetix.GartetixX.Data
{
	/// <summary>
	/// Converter class to convert a rich-text (XML) to/from the client using the right instance of the converter library.
	/// Is used for conversion on deserilization as well as for serilization
	/// </summary>
	public partial class RestJsonRichtextConverter : Newtonsoft.Json.JsonConverter
	{
	}	// class RestJsonRichtextConverter
}	// namespace
