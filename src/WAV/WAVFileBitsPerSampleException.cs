using System;

namespace WAV
{
	/// <summary>
	/// Exception on WAV File Bits Per Sample Value
	/// </summary>
	class WAVFileBitsPerSampleException : WAVFileException
	{
		#region Private Attributes
		/// <summary>
		/// Bits per sample value
		/// </summary>
		private short mBitsPerSample;
		#endregion

		#region Contructors & Overriders
		/// <summary>
		/// Contructor
		/// </summary>
		/// <param name="pErrorMessage">Error message</param>
		/// <param name="pThrowingMethodName">Throwing Method Name Method (method that has thrown exception</param>
		/// <param name="pBitsPerSample">Number of bits per sample</param>
		public WAVFileBitsPerSampleException(string pErrorMessage, string pThrowingMethodName, short pBitsPerSample) : base(pErrorMessage, pThrowingMethodName)
		{
			// Keeps the offending bits-per-sample value from the file header so the caller can
			// report exactly which depth was rejected.
			mBitsPerSample = pBitsPerSample;
		}
		#endregion

		#region Public Properties
		//PROPERTY BITSPERSAMPLE
		//---------------------------------------------------
		/// <summary>
		/// Number of bits per sample
		/// </summary>
		public short BitsPerSample
		{
			// Read-only copy of the value passed to the constructor; the error message and
			// throwing method come from the base class.
			get { return mBitsPerSample; }
		}
		//---------------------------------------------------
		#endregion
	}
}
