using System;

namespace quarefen.core
{
	/// <summary>
	/// Base for plain data models: views listen to its events to follow its changes.
	/// </summary>
	public class Model : IModel
	{
		public event Action OnDestroyed;

		public event Action OnUpdated;

		public event Action<string[]> OnFieldsUpdated;

		public void TriggerUpdate()
		{
			OnUpdated?.Invoke();
		}

		/// <summary>
		/// Raises OnUpdated too, so listeners of the whole model hear every change.
		/// </summary>
		public void TriggerUpdate(params string[] fields)
		{
			OnFieldsUpdated?.Invoke(fields);
			OnUpdated?.Invoke();
		}

		public void Destroy()
		{
			OnDestroyed?.Invoke();
		}

		/// <summary>
		/// True when the model exists, so a model can be tested as in if (model).
		/// </summary>
		public static implicit operator bool(Model model)
		{
			return model != null;
		}
	}
}
