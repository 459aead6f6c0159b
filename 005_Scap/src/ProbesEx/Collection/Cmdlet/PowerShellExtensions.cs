/*
 * Adds each dictionary entry to the pipeline as a parameter named by its key. Its value is split
 * on commas and trimmed, so an empty value gives a switch, one part a single value, and more parts
 * a list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using Scap.Bridge.Oval.Model;

namespace Scap.ProbesEx.Collection.Cmdlet
{
	static class PowerShellExtensions
	{
		public static PowerShell AddParameters(this PowerShell powerShell, IDictionary<string, EntitySimpleBaseType> parameters)
		{
			foreach (var parameter in parameters)
			{
				var parameterValueList = ParseParameterValuesFromString(parameter.Value.Value);
				switch (parameterValueList.Count)
				{
					case 0:
						powerShell.AddParameter(parameter.Key);
						break;
					case 1:
						powerShell.AddParameter(parameter.Key, parameterValueList[0]);
						break;
					default:
						powerShell.AddParameter(parameter.Key, parameterValueList);
						break;
				}
			}
			return powerShell;
		}

		/// <summary>
		/// "a, b" gives ["a","b"], and "a," gives ["a",""], which is a two-item list. A null or
		/// empty string gives no items.
		/// </summary>
		private static List<string> ParseParameterValuesFromString(string targetString)
		{
			List<string> resultList = new List<string>();
			if (string.IsNullOrEmpty(targetString))
				return resultList;

			string[] elements = targetString.Split(',');
			
			resultList.AddRange(elements.Select(s => s.Trim()));

			return resultList;
		}
	}
}
