/*
 * Binds a behaviour to one list model. Setting a model unsubscribes the handlers from the previous
 * one, subscribes them to the new one, then notifies the subclass. Subclasses react to added and
 * removed elements, clears and destruction, and may extend wiring through the hooks.
 */
using System;

namespace quarefen.core {
	public abstract class ListModelBehaviour<LM,M>:KiloBehaviour where LM:IListModel<M> {

		#region Fields
		LM listModel;

		#endregion

		#region Properties
		public LM ListModel { get { return listModel; } set { SetListModel (value); } }

		#endregion

		#region Virtual API

		protected virtual void OnListModelSet() {}


		protected virtual void OnWireListModel() { }


		protected virtual void OnUnwireListModel() { }
		#endregion

		#region Functions
		/// <summary>
		/// Unwiring must come before reassignment because UnwireListModel reads the ListModel
		/// property. A null model leaves nothing wired, yet OnListModelSet still runs.
		/// </summary>
		public void SetListModel(LM listModel) {
			if (this.listModel != null)
				UnwireListModel ();
			this.listModel = listModel;
			if (this.listModel != null)
				WireListModel ();

			OnListModelSet ();
		}


		protected virtual void WireListModel() {
            ListModel.OnClear += OnListCleared;
            ListModel.OnDestroyed += OnListDestroyed;
            ListModel.OnElementAdded += OnElementAdded;
			ListModel.OnElementRemoved += OnElementRemoved;

			// The subclass hook runs after the base handlers are subscribed.
			OnWireListModel ();
		}

        protected abstract void OnElementAdded(M model);
        protected abstract void OnElementRemoved(M model);
        protected abstract void OnListCleared();
		protected abstract void OnListDestroyed();

        protected virtual void UnwireListModel() {
            ListModel.OnClear -= OnListCleared;
            ListModel.OnDestroyed -= OnListDestroyed;
            ListModel.OnElementAdded -= OnElementAdded;
            ListModel.OnElementRemoved -= OnElementRemoved;

			// The subclass hook runs after the base handlers are removed, while ListModel still
			// holds the old model.
			OnUnwireListModel ();
		}
		#endregion
	}
}
