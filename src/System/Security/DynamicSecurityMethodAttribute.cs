/*
 * Method-only marker attribute with no members, usable several times per method.
 */
using System;

namespace System.Security
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true, Inherited = false)]
    sealed class DynamicSecurityMethodAttribute : Attribute
	{
		public DynamicSecurityMethodAttribute()
		{
		}
	}
}
