/*
 * Defines an ApplicationException subclass whose constructors pass an optional message and inner
 * exception straight to the base class.
 */
using System;
using System.Security.Permissions;

namespace SurveyDrivers_ArcGIS
{
	public class EndOfPluginCursorException : ApplicationException
	{
		public EndOfPluginCursorException()
		{
		}
		public EndOfPluginCursorException(string message) : base(message) 
		{
		}
		/// <summary>
		/// Keeps the causing exception available as InnerException.
		/// </summary>
		public EndOfPluginCursorException(string message, Exception inner) : base(message, inner)
		{
		}
	}
}
