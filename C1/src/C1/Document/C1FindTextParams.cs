#pragma warning disable 1591

namespace C1.Document
{
	/// <summary>
	/// Represents the options for <see cref="C1.Document.C1FixedBase.FindTextAndWait(string,bool)"/> method for the query text's strictness.
	/// </summary>
	public class C1FindTextParams
	{
		/// <summary>
		/// The query text and its whole-word and case options are fixed when the instance is
		/// created and never change afterwards.
		/// </summary>
		string _text;
		bool _wholeWord;
		bool _matchCase;

		/// <summary>
		/// Creates an instance of <see cref="C1.Document.C1FindTextParams"/> class.
		/// </summary>
		/// <param name="text">Text to search with.</param>
		/// <param name="wholeWord">Search Options. Specify whether or not to search the whole word.</param>
		/// <param name="matchCase">Search Options. Specify whether or not to case-sensitive search.</param>
		public C1FindTextParams(string text, bool wholeWord, bool matchCase)
		{
			// The text is stored as given, with no check; page search later uses its length to cut
			// each match out of the nearby text.
			this._text = text;
			this._wholeWord = wholeWord;
			this._matchCase = matchCase;
		}

		/// <summary>
		/// Gets find text string.
		/// </summary>
		public string Text
		{
			get { return _text; }
		}

		/// <summary>
		/// Gets a value indicating the option whether or not the whole word should be searched.
		/// </summary>
		public bool WholeWord
		{
			get { return _wholeWord; }
		}

		/// <summary>
		/// Gets a value indicating the option whether or not case-sensitive search is enabled.
		/// </summary>
		public bool MatchCase
		{
			get { return _matchCase; }
		}
	}
}
