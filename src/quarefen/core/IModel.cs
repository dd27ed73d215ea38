/*
 * Declares destroyed and updated events, with update triggers that can optionally list field
 * names.
 */
using System;

namespace quarefen.core
{
	public interface IModel
	{
		event Action OnDestroyed;

		event Action OnUpdated;

		event Action<string[]> OnFieldsUpdated;

		void TriggerUpdate();

		void TriggerUpdate(params string[] fields);

		void Destroy();
	}
}
