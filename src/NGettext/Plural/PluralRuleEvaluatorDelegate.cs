/*
 * Delegate matching the IPluralRule.Evaluate signature: it takes a long and returns an int.
 */
namespace NGettext.Plural
{
	public delegate int PluralRuleEvaluatorDelegate(long number);
}
