namespace DALRINOR.Common.DB.PCL
{
	using System;
	using System.ComponentModel;
	using System.Collections.Generic;

	/// <summary>
	/// Base interface for model objects that promote insertion/deletion on the entity level,
	/// rather than as part of the containing object
	/// </summary>
	public interface IAssociatedModel : INotifyPropertyChanged
	{
		/// <summary>
		/// Starts an edit transaction for this model; causes IsDirty to take over for
		/// IsDirty on the containing model.
		/// </summary>
		void BeginEdit();

		/// <summary>
		/// Cancel any changes in this model since the point of the BeginEdit() call
		/// </summary>
		void CancelEdit();

		/// <summary>
		/// End an edit transaction for this model
		/// </summary>
		void EndEdit();

		/// <summary>
		/// Create this model in the database.
		/// Only needed if this model was added via an interface that doesn't live inside a table controller
		/// </summary>
		void Create();

		/// <summary>
		/// Gets a default model for a given association ID
		/// </summary>
		/// <param name="associationID">the association ID to create a default for</param>
		object DefaultModel(int associationID);

		/// <summary>
		/// Delete this model from the database.
		/// Only needed if this model was added via an interface that doesn't live inside a table controller
		/// </summary>
		void Delete();

		/// <summary>
		/// Save this model and any model object targets to the database
		/// Only needed if this model was added via an interface that doesn't live inside a table controller
		/// </summary>
		void Save();

		/// <summary>
		/// Gets if this model is valid, and if not, why
		/// </summary>
		/// <param name="reason">the reason this model is invalid</param>
		/// <returns>true if this model is valid, false if not</returns>
		bool IsValid(out string reason);

		/// <summary>
		/// Gets this model's database entry ID (primary key)
		/// </summary>
		int ID { get; }

		/// <summary>
		/// Gets whether this model is includes properties that need to be saved to the database
		/// </summary>
		bool IsDirty { get; }

		/// <summary>
		/// Event for informing that this model is dirty (or no longer dirty)
		/// </summary>
		event EventHandler IsDirtyChanged;
	}

	/// <summary>
	/// Builds on IAssociatedModel by providing a type and generics around an
	/// equatable model interface.
	/// </summary>
	public interface IAssociatedModel<T> : IAssociatedModel
	{
		/// <summary>
		/// Gets a default model for a given association ID (Interface IAssociatedModel non-generic distinction)
		/// </summary>
		/// <param name="assocationID">assoc id</param>
		T DefaultModel(int assocationID);

		/// <summary>
		/// Handle the default ordering for this model element.
		/// This is needed so that the order is stored in one place,
		/// because it may have different implementations for different
		/// data source. However, we still need to support some behaviors
		/// that are applied at the time of retrieval in the calling model,
		/// this method allows us to do both.
		/// </summary>
		/// <param name="enumerable">The results to order</param>
		/// <returns>The ordered results</returns>
		IEnumerable<T> DefaultOrder(IEnumerable<T> enumerable);
	}
}
