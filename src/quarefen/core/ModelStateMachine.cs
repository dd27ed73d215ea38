using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using System;

namespace quarefen.core {
	/// <summary>
	/// A model state machine. It's a state machine initialized with an IModel.
	/// It reflects the IModel changes within the state machine subclass allowing you create callback methods that are called when some model field is updated.
	/// This helps you create visualization property oriented state machines.
	/// </summary>
	/// <typeparam name="State">Enum type.</typeparam>
	/// <typeparam name="M">IModel implementation type.</typeparam>
	public class ModelStateMachine<State, M> : StateMachine<State> where State : struct, IConvertible where M : IModel {
		#region Methods prefixes
		/// <summary>
		/// All model updates callbacks are called with this prefix + field name.
		/// E.g. OnFieldUpdated_healthPoints.
		/// </summary>
		private const string UPDATE_METHOD_PREFIX = "OnFieldUpdated_";
		#endregion

		#region Fields
		/// <summary>
		/// The model.
		/// </summary>
		private M model;

		/// <summary>
		/// The on updated methods.
		/// </summary>
		private Dictionary<string, Action> OnUpdatedMethods = new Dictionary<string, Action> ();
		#endregion

		#region Model Instanciation Helpers
		/// <summary>
		/// Same as UnityEngine.Object.Instantiate, but with a model being passed to initialize this state machine instance.
		/// </summary>
		/// <param name="original">Original.</param>
		/// <param name="model">Model.</param>
		/// <typeparam name="MSM">State machine type.</typeparam>
		public static MSM Instanciate<MSM> (MSM original, M model) where MSM : ModelStateMachine<State, M> {
			// The model is set right after Instantiate, so Awake on the copy has already run and
			// handlers are cached before wiring.
			MSM instance = UnityEngine.Object.Instantiate (original);
			instance.SetModel (model);
			return instance;
		}

		/// <summary>
		/// Same as UnityEngine.Object.Instantiate, but with a model being passed to initialize this state machine instance.
		/// </summary>
		/// <param name="original">Original.</param>
		/// <param name="model">Model.</param>
		/// <param name="parent">Parent.</param>
		/// <typeparam name="MSM">State machine type.</typeparam>
		public static MSM Instanciate<MSM> (MSM original, M model, Transform parent) where MSM : ModelStateMachine<State, M> {
			MSM instance = UnityEngine.Object.Instantiate (original, parent);
			instance.SetModel (model);
			return instance;
		}

		/// <summary>
		/// Same as UnityEngine.Object.Instantiate, but with a model being passed to initialize this state machine instance.
		/// </summary>
		/// <param name="original">Original.</param>
		/// <param name="model">Model.</param>
		/// <param name="parent">Parent.</param>
		/// <param name="worldPositionStays">If set to <c>true</c> world position stays.</param>
		/// <typeparam name="MSM">State machine type.</typeparam>
		public static MSM Instanciate<MSM> (MSM original, M model, Transform parent, bool worldPositionStays) where MSM : ModelStateMachine<State, M> {
			MSM instance = UnityEngine.Object.Instantiate (original, parent, worldPositionStays);
			instance.SetModel (model);
			return instance;
		}

		/// <summary>
		/// Same as UnityEngine.Object.Instantiate, but with a model being passed to initialize this state machine instance.
		/// </summary>
		/// <param name="original">Original.</param>
		/// <param name="model">Model.</param>
		/// <param name="position">Position.</param>
		/// <param name="rotation">Rotation.</param>
		/// <typeparam name="MSM">State machine type.</typeparam>
		public static MSM Instanciate<MSM> (MSM original, M model, Vector3 position, Quaternion rotation) where MSM : ModelStateMachine<State, M> {
			MSM instance = UnityEngine.Object.Instantiate (original, position, rotation);
			instance.SetModel (model);
			return instance;
		}

		/// <summary>
		/// Same as UnityEngine.Object.Instantiate, but with a model being passed to initialize this state machine instance.
		/// </summary>
		/// <param name="original">Original.</param>
		/// <param name="model">Model.</param>
		/// <param name="position">Position.</param>
		/// <param name="rotation">Rotation.</param>
		/// <param name="parent">Parent.</param>
		/// <typeparam name="MSM">State machine type.</typeparam>
		public static MSM Instanciate<MSM> (MSM original, M model, Vector3 position, Quaternion rotation, Transform parent) where MSM : ModelStateMachine<State, M> {
			MSM instance = UnityEngine.Object.Instantiate (original, position, rotation, parent);
			instance.SetModel (model);
			return instance;
		}
		#endregion

		/// <summary>
		/// Gets or sets the model.
		/// </summary>
		/// <value>The model.</value>
		public M Model { 
			get { return model; } 
			set { SetModel (value); }
		}

		/// <summary>
		/// Sets the model wires it for you or unwires the previous one.
		/// </summary>
		/// <param name="model">Model.</param>
		private void SetModel (M model) {
			// The old model is unwired before replacement so it stops driving this instance.
			if (this.Model != null)
				UnwireModel ();

			this.model = model;

			if (this.Model != null)
				WireModel ();

			// OnModelSet runs even when the new model is null, so overrides must handle a null
			// Model.
			OnModelSet ();
		}

		/// <summary>
		/// Internal Awake method. Call it if you need to override Awake.
		/// </summary>
		private void Awake () {

			// creating update callbacks
			CreateFieldUpdateDelegates ();
			// OnAwake runs after the handler cache is built but before any model is set.
			OnAwake ();
		}

		/// <summary>
		/// Method called alongside Awake, but before model is even set.
		/// </summary>
		protected virtual void OnAwake () { }

		/// <summary>
		/// Caches model update callback methods (by naming convention, not attributes).
		/// </summary>
		private void CreateFieldUpdateDelegates () {
			Type stateMachineType = GetType ();
			Type modelType = typeof(M);
			// Only fields declared or inherited as fields are matched; properties of the model
			// never get handlers.
			FieldInfo[] fields = modelType.GetFields (BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic);
			// Includes non-public methods, so private OnFieldUpdated_ handlers on the subclass are
			// found.
			List<MethodInfo> stateMachineMethods = new List<MethodInfo>(stateMachineType.GetMethods (BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.InvokeMethod));

			foreach (FieldInfo field in fields) {
				// Name-only match; a handler for field healthPoints must be named
				// OnFieldUpdated_healthPoints and take no arguments, or CreateDelegate throws.
				MethodInfo updateMethodInfo = stateMachineMethods.Find (m => m.Name == UPDATE_METHOD_PREFIX + field.Name);

				if (updateMethodInfo != null) {
					Action updateDelegate = Delegate.CreateDelegate (typeof(Action), this, updateMethodInfo) as Action;
					// Keyed by field name, so an update naming an unknown field is silently
					// skipped.
					OnUpdatedMethods [field.Name] = updateDelegate;
				}
			}
		}

		/// <summary>
		/// Method called right after the model is set.
		/// </summary>
		protected virtual void OnModelSet () { }

		/// <summary>
		/// Method called if model destruction event was fired.
		/// </summary>
		protected virtual void OnModelDestroyed () { }

		/// <summary>
		/// Method called when the model is updated (avoid using this).
		/// </summary>
		protected virtual void OnModelUpdated () { }

		/// <summary>
		/// Raises the fields updated event.
		/// </summary>
		/// <param name="fields">Array of fields names.</param>
		private void OnFieldsUpdated (string[] fields) {
			// Handlers run in the order the model lists field names; a field named twice runs its
			// handler twice.
			foreach (string field in fields) {
				if (OnUpdatedMethods.ContainsKey (field))
					OnUpdatedMethods [field] ();
			}
		}

		/// <summary>
		/// Removes model destruction and update event callbacks.
		/// </summary>
		private void UnwireModel () {
			// Called only while Model is non-null, which SetModel and OnDestroy check first.
			Model.OnDestroyed -= OnModelDestroyed;
			Model.OnUpdated -= OnModelUpdated;
			Model.OnFieldsUpdated -= OnFieldsUpdated;

			OnUnwireModel ();
		}

		/// <summary>
		/// Adds model destruction and update event callbacks.
		/// </summary>
		private void WireModel () {
			Model.OnDestroyed += OnModelDestroyed;
			Model.OnUpdated += OnModelUpdated;
			Model.OnFieldsUpdated += OnFieldsUpdated;

			OnWireModel ();
		}

		/// <summary>
		/// Works as if you were overriting the WireModel method, but safer (you don't need to add and the events yourself this way).
		/// </summary>
		protected virtual void OnWireModel () { }

		/// <summary>
		/// Works as if you were overriting the UnwireModel method, but safer (you don't need to remove the events yourself this way).
		/// </summary>
		protected virtual void OnUnwireModel () { }

		/// <summary>
		/// Calls OnUnwireModel in order to clean any model references or events in this instance.
		/// </summary>
		protected virtual void OnDestroy () { 
			// Unwiring on destroy stops a model that outlives this object from calling into it.
			if (Model != null)
				UnwireModel ();
		}
	}
}
