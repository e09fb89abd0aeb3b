/*
 * Orders attribute values by their attribute's long name: null values come first, values with the
 * same AttributeID count as equal, and a value without an Attribute sorts before one that has it.
 */
using System;
using System.Collections.Generic;

namespace Gartetix.GartetixX.Data
{
	public class AttributeValueComparerByAttributeName : Comparer<AttributeValue>
	{
		public override int Compare(AttributeValue a, AttributeValue b)
		{
			if (a == b)
				return 0;
			else if (a == null)
				return -1;
			else if (b == null)
				return 1;
			else
			{
				AttributeValue valueA = (AttributeValue)a;
				AttributeValue valueB = (AttributeValue)b;
				if (valueA.AttributeID == valueB.AttributeID)
					return 0;
				else if (valueA.Attribute == null)
					return -1;
				else if (valueB.Attribute == null)
					return 1;
				else
					return String.Compare(valueA.Attribute.AttributeLong, valueB.Attribute.AttributeLong);
			}
		}
	}
}
