using System;
using System.ComponentModel;

namespace C1.Document
{
	/// <summary>
	/// Event arguments for event <see cref="C1FixedBase.FindActionCompleted"/>.
	/// </summary>
	public class FindActionCompletedEventArgs : AsyncCompletedEventArgs
	{
		/// <summary>
		/// Holds the find action and the position it found alongside the usual error and cancel
		/// state of an asynchronous completion.
		/// </summary>
		C1FindTextAction _f;
		C1FoundPosition _found;
		/// <summary>
		/// Creates an instance of <see cref="C1.Document.FindActionCompletedEventArgs"/> class.
		/// </summary>
		/// <param name="action">Async Find text action.</param>
		/// <param name="position">Found position.</param>
		/// <param name="error"><see cref="T:System.Exception" /> that occurred during the <see cref="M:C1.Document.C1FixedBase.FindAsync(System.String,System.Boolean,System.Boolean)" /> operation, or <see langword="null" /> if no error occured.</param>
		/// <param name="cancelled">A Boolean that is true to indicate the <see cref="M:C1.Document.C1FixedBase.FindAsync(System.String,System.Boolean,System.Boolean)" /> operation was canceled; otherwise, false.</param>
		public FindActionCompletedEventArgs(C1FindTextAction action, C1FoundPosition position, Exception error, bool cancelled)
			: base(error, cancelled, null)
		{
			_f = action;
			_found = position;
		}

		/// <summary>
		/// Gets a value representing the found action.
		/// </summary>
		public C1FindTextAction Action
		{
			get { return _f; }
		}

		/// <summary>
		/// Gets the found position.
		/// </summary>
		public C1FoundPosition Position
		{
			get
			{
				// Reading the position throws when the search failed or was cancelled, as
				// AsyncCompletedEventArgs does, so a caller should check Error and Cancelled
				// before reading it.
				RaiseExceptionIfNecessary();
				return _found;
			}
		}
	}
}
