/*
 * Exception that carries only a message, which it passes to the base Exception.
 */
using System;

namespace Belvevik.StateManager.Client
{
	public class UIAssetLoadException : Exception
	{
		public UIAssetLoadException(string message)
			: base(message)
		{
		}
	}
}
