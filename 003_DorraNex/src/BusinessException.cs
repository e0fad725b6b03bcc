/*
 * Exception subclass that only passes its message to the base Exception.
 */
using System;

namespace DorraNex
{
	public class BusinessException : Exception
	{
		public BusinessException (string message)
			:base(message)
		{
		}
	}
}
