using System;
using System.Collections.Generic;

namespace Keysight.SA.InstConfInterfaces
{
	/// <summary>
	/// Company and product family names and the attributes of each product family.
	/// </summary>
	public static class ProductNames
	{
		/// <summary>The name of the company that makes the instrument now.</summary>
		public const string CompanyName = "Keysight";

		// every name the company has had, the present one first
		private static readonly string[] CompanyNames = new string[] { "Keysight", "Agilent" };

		private static readonly Dictionary<ProductFamilyEnum, XFamilyMisc> FamilyAttributes = new Dictionary<ProductFamilyEnum, XFamilyMisc>
		{
			{ ProductFamilyEnum.X_Series, 0 },
			{ ProductFamilyEnum.PXA1x20, XFamilyMisc.McgIfDefined },
			{ ProductFamilyEnum.VectorXSeries, XFamilyMisc.McgIfDefined },
		};

		/// <summary>True when the text holds any of the company's names.</summary>
		public static bool ContainsAnyCompanyName(string text)
		{
			if (string.IsNullOrEmpty(text))
				return false;
			foreach (string name in CompanyNames)
			{
				if (text.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0)
					return true;
			}
			return false;
		}

		/// <summary>The text without any of the company's names (and the separators they leave).</summary>
		public static string RemoveAllCompanyNames(string text)
		{
			if (string.IsNullOrEmpty(text))
				return text;
			string result = text;
			foreach (string name in CompanyNames)
			{
				int index;
				while ((index = result.IndexOf(name, StringComparison.OrdinalIgnoreCase)) >= 0)
					result = result.Remove(index, name.Length);
			}
			return result.Trim().Trim('-').Trim();
		}

		/// <summary>True when the product family has the given attribute.</summary>
		public static bool ProductFamilyHasAttribute(ProductFamilyEnum family, XFamilyMisc attribute)
		{
			XFamilyMisc attributes;
			if (!FamilyAttributes.TryGetValue(family, out attributes))
				return false;
			return attribute != 0 && (attributes & attribute) == attribute;
		}
	}
}
