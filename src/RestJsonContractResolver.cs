using System;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Gartetix.GartetixX.Data
{
	/// <summary>
	/// Attribute to define Filtering on JSON properties: Serialize whole object with all properties, then Post-Filter properties depending on user type
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
	public class JsonPropertyFilterAttribute : System.Attribute
	{
		/// <summary>
		/// Several of these attributes may sit on one property. The property is kept if any one of
		/// them matches.
		/// </summary>
		private string _forCustomer;
		private bool _forAll;
		public string ForCustomer { get { return _forCustomer; } set { _forCustomer = value; } }
		public bool ForAll { get { return _forAll; } set { _forAll = value; } }
	}


	/// <summary>
	/// Small utility class for preprocessing serialization: Post-Filter properties depending on user type
	/// </summary>
	public class RestJsonContractResolver : DefaultContractResolver
	{
		/// <summary>
		/// An empty value, the constructor's default, turns filtering off. DefaultContractResolver
		/// caches contracts per instance, so changing this after a type has been serialized does
		/// not affect that type.
		/// </summary>
		public string FilterForCustomer { get; set; }

		public RestJsonContractResolver()
		{
			this.FilterForCustomer = "";
		}

		protected override System.Collections.Generic.IList<JsonProperty> CreateProperties(Type aType, MemberSerialization aMemberSerialization)
		{
			System.Collections.Generic.IList<JsonProperty> result = base.CreateProperties(aType, aMemberSerialization);	// call the base implementation for serilization of all properties

			// if the object is a user object, we have to do the filtering
			if (aType.IsClass && aType.Namespace == "Gartetix.GartetixX.Data" && !string.IsNullOrEmpty(this.FilterForCustomer))
			{
				// Kept properties are those with a filter attribute whose ForCustomer equals the
				// filter (compared case-sensitively) or whose ForAll is true. Properties without
				// the attribute are dropped. Only classes in exactly this namespace are filtered,
				// not in sub-namespaces.
				result = result.Where(
					p => CheckPropertyAttribute(aType, p.UnderlyingName, typeof(JsonPropertyFilterAttribute), "ForCustomer", this.FilterForCustomer) || CheckPropertyAttribute(aType, p.UnderlyingName, typeof(JsonPropertyFilterAttribute), "ForAll", true)
					).ToList();
			}

			return result;
		}


		public static bool CheckPropertyAttribute(Type aType, string aProperty, Type aAttributeType, string aAttributeProperty, object aMatchingValue)
		{
			// Members that are not public properties, such as fields, give null here and are
			// therefore dropped.
			PropertyInfo info = aType.GetProperty(aProperty);
			if (info == null)
				return false;

			return CheckPropertyAttribute(info, aAttributeType, aAttributeProperty, aMatchingValue);
			
		}

		public static bool CheckPropertyAttribute(PropertyInfo aPropertyInfo, Type aAttributeType, string aAttributeProperty, object aMatchingValue)
		{
			object[] attributes = aPropertyInfo.GetCustomAttributes(aAttributeType, true);

			if (attributes == null || !attributes.Any())
				return false;

			PropertyInfo info = aAttributeType.GetProperty(aAttributeProperty);
			if (info == null)
				return false;

			// The attribute property is read by name, so renaming ForCustomer or ForAll breaks the
			// string arguments passed in CreateProperties.
			return attributes.Any(attribute => object.Equals(info.GetValue(attribute, null), aMatchingValue));
		}

	}	// class RestJsonContractResolver
}	// namespace
