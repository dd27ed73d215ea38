/*
 * Exposes NumPlurals, plus Evaluate, which maps a long number to an int.
 */
namespace NGettext.Plural
{
	public interface IPluralRule
	{
		int NumPlurals { get; }
		int Evaluate(long number);
	}
}
