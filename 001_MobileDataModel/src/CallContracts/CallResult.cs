namespace MobileDataModel.CallContracts
{
	/// <summary>
	/// Call reply whose payload travels as a single string.
	/// </summary>
	public class CallResult : CallResultBase
	{
		/// <summary>
		/// data string.
		/// </summary>
		public string Data { get; set; }

		/// <summary>
		/// Indicates if the data string was compressed. 
		/// By default all data strings are compressed
		/// </summary>
		public bool IsDataCompressed { get; set; }

        /// <summary>
        /// Defaults to compressed data and an empty, non-null payload.
        /// </summary>
        public CallResult()
            : base()
        {
            Data = "";
            IsDataCompressed = true;
        }

        /// <summary>
        /// Lets request types built on this class declare their payload uncompressed.
        /// </summary>
        public CallResult(bool dataCompressed)
            : base()
		{
            Data = "";
			IsDataCompressed = dataCompressed;
		}
	}
}
