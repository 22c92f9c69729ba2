/*
 * Property attribute that keeps the enum type given for a bit-mask field in propType.
 */
using System;
using UnityEngine;

namespace Belvevik.StateManager.Client
{
	public class BitMaskAttribute : PropertyAttribute
	{
		public Type propType;
		public BitMaskAttribute (Type aType)
		{
			propType = aType;
		}
	}

}
