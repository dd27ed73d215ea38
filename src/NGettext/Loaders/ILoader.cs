/*
 * Declares a single Load method, which receives the Catalog to act on.
 */
namespace NGettext.Loaders
{
	public interface ILoader
	{
		void Load(Catalog catalog);
	}
}
