using System;

namespace WAV
{
	/// <summary>
	/// Class Exception for sample rate
	/// </summary>
	class WAVFileSampleRateException : WAVFileException
	{
		#region Private Attributes
		/// <summary>
		/// Sample Rate
		/// </summary>
		private int mSampleRate;
		#endregion

		#region Contructors & Overriders
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="pErrorMessage">Error Message</param>
		/// <param name="pThrowingMethodName">Throwing Method Name Method (method that has thrown exception</param>
		/// <param name="pSampleRate">Sample Rate</param>
		public WAVFileSampleRateException(string pErrorMessage, string pThrowingMethodName, int pSampleRate)
			: base(pErrorMessage, pThrowingMethodName)
		{
			// Keeps the rejected sample rate in hertz so the caller can report it next to the
			// message and throwing method.
			mSampleRate = pSampleRate;
		}
		#endregion

		#region Public Properties
		//PROPERTY SAMPLERATE
		//---------------------------------------------------
		/// <summary>
		/// Sample Rate
		/// </summary>
		public int SampleRate
		{
			// Read-only; set once in the constructor.
			get { return mSampleRate; }
		}
		//---------------------------------------------------
		#endregion
	}
}
