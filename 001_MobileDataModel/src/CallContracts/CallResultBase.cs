namespace MobileDataModel.CallContracts
{
    /// <summary>
    /// Status fields shared by every call reply.
    /// </summary>
    public class CallResultBase
	{
		/// <summary>
		/// Indicate if the call was success or not false
		/// </summary>
		public bool Ok { get; set; }

		/// <summary>
		/// indicate if the call generated an unexpected exception error.
		/// </summary>
		public bool IsUnexpectedError { get; set; }

		/// <summary>
		/// Message in case of error.
		/// </summary>
		public string Message { get; set; }

		/// <summary>
		/// A new result reports success until a caller sets Ok to false.
		/// </summary>
		public CallResultBase()
		{
			Ok = true;
			IsUnexpectedError = false;
			Message = "";
		}

		/// <summary>
		/// The flag is ignored, so this builds the same state as the parameterless constructor.
		/// </summary>
		public CallResultBase(bool dataCompressed)
		{
			Ok = true;
			IsUnexpectedError = false;
			Message = "";
		}
	}
}
