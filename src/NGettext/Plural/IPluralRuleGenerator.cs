/*
 * Declares a factory that builds an IPluralRule from a given CultureInfo.
 */
using System.Globalization;

namespace NGettext.Plural
{
	public interface IPluralRuleGenerator
	{
		IPluralRule CreateRule(CultureInfo cultureInfo);
	}
}
