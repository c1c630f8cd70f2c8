using System;

namespace WAV
{
	/// <summary>
	/// General exception of method related to WAV file management
	/// </summary>
	class WAVFileException : Exception
	{
		#region Private Attributes
		/// <summary>
		/// Throwing method 
		/// </summary>
		private string mThrowingMethodName;
		#endregion

		#region Contructors & Overriders
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="pErrorMessage">Error Message</param>
		/// <param name="pThrowingMethodName">Throwing Method Name Method (method that has thrown exception</param>
		public WAVFileException(string pErrorMessage, string pThrowingMethodName)
			: base(pErrorMessage)
		{
			// Stored so a handler can tell which method raised the error; the message itself goes
			// to the base Exception.
			mThrowingMethodName = pThrowingMethodName;
		}
		#endregion

		#region Public Properties
		//PROPERTY THROWINGMETHODNAME
		//---------------------------------------------------
		/// <summary>
		/// Throwing Method Name Method
		/// </summary>
		public string ThrowingMethodName
		{
			// Read-only: the name is fixed at construction and never changes afterwards.
			get { return mThrowingMethodName; }
		}
		//---------------------------------------------------
		#endregion
	}
}
