namespace quarefen.core {
	/// <summary>
	/// A behaviour initialized with an IModel, as ModelStateMachine is without the states: setting
	/// Model unwires the previous model and wires the new one. It has no Awake of its own, so
	/// subclasses keep theirs.
	/// </summary>
	/// <typeparam name="M">IModel implementation type.</typeparam>
	public abstract class ModelBehaviour<M> : KiloBehaviour where M : IModel {
		private M model;

		public M Model {
			get { return model; }
			set {
				if (model != null)
					OnUnwireModel ();
				model = value;
				if (model != null)
					OnWireModel ();
			}
		}

		/// <summary>
		/// Subscribe to the new model here.
		/// </summary>
		protected virtual void OnWireModel () { }

		/// <summary>
		/// Remove what OnWireModel added, while Model still holds the old model.
		/// </summary>
		protected virtual void OnUnwireModel () { }

		/// <summary>
		/// A model that outlives this object stops calling into it.
		/// </summary>
		protected virtual void OnDestroy () {
			if (model != null)
				OnUnwireModel ();
		}
	}
}
