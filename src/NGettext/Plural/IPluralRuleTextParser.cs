/*
 * Adds SetPluralRuleText to IPluralRuleGenerator, so rule text can be supplied as a string.
 */
namespace NGettext.Plural
{
	public interface IPluralRuleTextParser : IPluralRuleGenerator
	{
		void SetPluralRuleText(string pluralRuleText);
	}
}
