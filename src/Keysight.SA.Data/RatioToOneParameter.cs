/*
 * Turns text into a ratio: "x:1" keeps the number before the suffix, and "x dB" is converted to a
 * linear ratio before DoubleParameter parses it, while ToString writes the ratio back with ":1".
 */
using System;

using Agilent.SA.InstInterfaces;
using Agilent.SA.Utils;
using System.Globalization;

namespace Keysight.SA.Data
{
	/// <summary>
	/// Special DoubleParameter that can Parse() strings with a ":1" decorator and
	/// produce the corresponding number.
	/// </summary>
	[System.ComponentModel.DesignerCategory("")]
	public class RatioToOneParameter : DoubleParameter
	{
		private static readonly string ToOneString = ":1";
		private static readonly string DbString = "dB";

		public RatioToOneParameter() : base()
		{ }

		public RatioToOneParameter(SADoubleDataElement dataElement, string initialFormat) : base(dataElement, initialFormat)
		{ }

		public override void Parse(string parseString)
		{
			string mvString = parseString;
			if (mvString.Contains(ToOneString))
			{
				mvString = parseString.Substring(0, mvString.IndexOf(ToOneString)).Trim();
			}
			else if (mvString.Contains(DbString))
			{
				string parsedMvString = mvString.Substring(0, mvString.IndexOf(DbString)).Trim();
				double parsedMv;
				// If the text before "dB" is not a number, the current Value is used instead, so
				// after the round trip the value stays about the same.
				if (!Double.TryParse(parsedMvString, NumberStyles.Any, CultureInfo.InvariantCulture, out parsedMv))
					parsedMv = 10.0 * Math.Log10(Value);
				// Power ratio from dB, e.g. "3 dB" gives 10^(3/10) ≈ 1.995; "R" keeps full
				// precision for base.Parse.
				mvString = Math.Pow(10, parsedMv / 10).ToString("R", CultureInfo.InvariantCulture);
			}
			base.Parse(mvString);
		}
		public override string ToString()
		{
			return (base.ToString() + ToOneString);
		}
	}
}
